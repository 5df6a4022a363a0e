/*
 * Turns a core market plan item model into its storage entity. Identifiers, audit fields and meta
 * fields are copied directly, while notes and schedule are rebuilt as serializable types.
 */
using System;
using System.Linq;
using OblaDor.Maui.Core.Models;
using OblaDor.Maui.Infrastructure.Data.Deserializables;
using OblaDor.Maui.Infrastructure.Data.Entities;

namespace OblaDor.Maui.Infrastructure.Data.Mappers;

public static class MarketPlanItemMapper
{
    public static MarketPlanItemEntity ToEntity(this MarketPlanItem model)
    {  
        // A null model throws ArgumentNullException instead of producing an empty entity.
        if (model is null)
        {
            throw new ArgumentNullException(nameof(model));
        }

        NoteSerializable? noteSerializable = null;

        // Only the first note is kept: a model with three notes yields an entity with one note
        // holding the first note's id, value and modifiedOn.
        if (model.notes is not null && model.notes.Length > 0)
        {
            var note = model.notes.FirstOrDefault();

            noteSerializable = new NoteSerializable
            {
                id = note!.id,
                value = note!.value,
                modifiedOn = note!.modifiedOn,
            }; 
        }

        ScheduleSerializable? scheduleSerializable = null;

        // A null schedule stays null on the entity; otherwise only its dateTime and createdOn are
        // carried over.
        if (model.schedule is not null)
        {
            scheduleSerializable = new ScheduleSerializable
            {
                dateTime = model.schedule.dateTime,
                createdOn = model.schedule.createdOn,
            };
        }

        // Notes becomes a one-element array when a first note was built and an empty array
        // otherwise, never null; every other field is copied as it is.
        var model2 = new MarketPlanItemEntity
        {
            MetaId = model.MetaId,
            brand_ids = model.brand_ids,
            exhibitor_id = model.exhibitor_id,
            marketId = model.marketId,
            marketPlan_id = model.marketPlan_id,
            notes = noteSerializable is not null ? [noteSerializable] : [],
            profileId = model.profileId,
            schedule = scheduleSerializable,
            createdOn = model.createdOn,
            createdBy = model.createdBy,
            modifiedOn = model.modifiedOn,
            modifiedBy = model.modifiedBy,
            deletedOn = model.deletedOn,
            deletedBy = model.deletedBy,
            MetaIsDeleted = model.MetaIsDeleted,
            MetaRevisionId = model.MetaRevisionId,
            MetaSequence = model.MetaSequence,
            MetaExpiration = model.MetaExpiration,
        };

        return model2;
    }
}
