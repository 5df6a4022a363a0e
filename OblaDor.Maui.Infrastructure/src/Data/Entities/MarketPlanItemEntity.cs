/*
 * Maps a market plan item to and from key/value rows of the Couchbase Lite document layer. Both
 * Deserialize methods build a new MarketPlanItemEntity from the row's named fields and its nested
 * notes and schedule. They then pass that entity and the same row to an auditable-properties
 * extension. Serialize goes the other way and ends with SerializeAuditableProperties. The key
 * strings used for reading and writing must stay identical, or saved items won't load back with
 * their values.
 */
using OblaDor.Maui.Core.Models;
using OblaDor.Maui.Infrastructure.Data.Deserializables;
using OblaDor.Maui.Infrastructure.Data.Extensions;
using Extensions.CouchbaseLite.Extensions;
using Extensions.CouchbaseLite.Models;

namespace OblaDor.Maui.Infrastructure.Data.Entities;

public class MarketPlanItemEntity : MarketPlanItem, IDataEntityReadWrite, Application.Interfaces.Data.IDataEntityReadWrite
{
    /// <summary>
    /// A null row yields null, because the ?. below skips the audit step. Otherwise the fields are
    /// read by key, and the method returns whatever DeserializeAuditableProperties gives back for
    /// this entity and the same row.
    /// </summary>
    public IDataDeserializable? Deserialize(IEnumerable<KeyValuePair<string, object>>? row)
    {
        var entity = row == null
            ? null
            : new MarketPlanItemEntity
                {
                    // Extract unique properties from the Entity
                    brand_ids = row.ParseStringArray("brand_ids"),
                    exhibitor_id = row.GetDataEntityString("exhibitor_id"),
                    marketId = row.GetDataEntityInt("marketId"),
                    marketPlan_id = row.GetDataEntityString("marketPlan_id"),
                    notes = row.ParseObjectArray("notes", new NoteSerializable()),
                    profileId = row.GetDataEntityString("profileId"),
                    schedule = row.ParseObject("schedule", new ScheduleSerializable())
                };
        return entity?.DeserializeAuditableProperties(row);
    }

    /// <summary>
    /// Explicit implementation of the Application.Interfaces.Data contract. It maps the same fields
    /// as the public method but finishes with DeserializeAuditableEntityProperties, so a change to
    /// one field list must be repeated in the other.
    /// </summary>
    Application.Interfaces.Data.IDataDeserializable? Application.Interfaces.Data.IDataDeserializable.Deserialize(IEnumerable<KeyValuePair<string, object>>? row)
    {
        var entity = row == null
            ? null
            : new MarketPlanItemEntity
                {
                    // Extract unique properties from the Entity
                    brand_ids = row.ParseStringArray("brand_ids"),
                    exhibitor_id = row.GetDataEntityString("exhibitor_id"),
                    marketId = row.GetDataEntityInt("marketId"),
                    marketPlan_id = row.GetDataEntityString("marketPlan_id"),
                    notes = row.ParseObjectArray("notes", new NoteSerializable()),
                    profileId = row.GetDataEntityString("profileId"),
                    schedule = row.ParseObject("schedule", new ScheduleSerializable())
                };
        return entity?.DeserializeAuditableEntityProperties(row);
    }

    /// <summary>
    /// The scalar keys are always written, even when a field is unset. Notes and schedule are added
    /// only when non-null, so for those two a null value leaves the key out entirely.
    /// </summary>
    public IDictionary<string, object> Serialize()
    {
        var data = new Dictionary<string, object>
                   {
                       // Serialize the unique properties and add them to the dictionary
                       { "brand_ids", brand_ids },
                       { "exhibitor_id", exhibitor_id },
                       { "marketId", marketId! },
                       { "marketPlan_id", marketPlan_id ?? default! },
                       { "profileId", profileId }
                   };
        if (notes != null) 
            data.Add("notes", notes.Select(note => (NoteSerializable)note).SerializeObjectArray());
        if (schedule != null) data.Add("schedule", ((ScheduleSerializable)schedule).Serialize());

        return data.SerializeAuditableProperties(this);
    }
}
