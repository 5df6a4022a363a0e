/*
 * Turns a stored row of key-value pairs into a Filter whose four named-item lists, market id and
 * audit data can be handed to both the Couchbase Lite extension layer and the application data
 * layer. Each Deserialize method creates a new entity and reads marketId through GetDataEntityInt.
 * It rebuilds each list by passing the list's key and a fresh NamedItemCollectionDeserializable to
 * ParseObject. It then hands the entity to an audit extension step and returns that step's result.
 * The two methods differ only in which interface they serve and which extension finishes the job.
 * Explicit interface members map the metadata and audit properties of both interface families onto
 * the same inherited members.
 */
using System;
using System.Collections.Generic;
using Extensions.CouchbaseLite.Extensions;
using Extensions.CouchbaseLite.Models;
using OblaDor.Maui.Application.Interfaces.Data;
using OblaDor.Maui.Core.Models;
using OblaDor.Maui.Infrastructure.Data.Deserializables;
using OblaDor.Maui.Infrastructure.Data.Extensions;
using IDataEntityReadOnly = Extensions.CouchbaseLite.Models.IDataEntityReadOnly;
using IDataDeserializable = Extensions.CouchbaseLite.Models.IDataDeserializable;
using IMetadata = Extensions.CouchbaseLite.Models.IMetadata;
using IAuditable = Extensions.CouchbaseLite.Models.IAuditable;

namespace OblaDor.Maui.Infrastructure.Data.Entities;

public class FilterEntity : Filter, IDataEntityReadOnly, Application.Interfaces.Data.IDataEntityReadOnly
{
    /// <summary>
    /// This public overload serves the Couchbase-side interface. The row is only read, and the
    /// receiving instance is left untouched because a separate entity is built.
    /// </summary>
    public IDataDeserializable Deserialize(IEnumerable<KeyValuePair<string,object>>? row)
    {
        if (row == null)
        {
            // Returns null despite the non-nullable signature, so a missing row reaches callers as
            // null rather than as an empty filter.
            return null!;
        }
        // Each list gets its own NamedItemCollectionDeserializable instance, so no parser is
        // shared between keys. The direct casts throw InvalidCastException if ParseObject yields
        // an object of another type, while a null result passes through as null.
        var entity = new FilterEntity()
        {
            exhibitorBuyingPreferences = (NamedItemCollection)row.ParseObject(nameof(exhibitorBuyingPreferences), new NamedItemCollectionDeserializable()),
            marketId = (int)row.GetDataEntityInt(nameof(marketId)),
            pricePoints = (NamedItemCollection)row.ParseObject(nameof(pricePoints), new NamedItemCollectionDeserializable()),
            specialProductServiceOfferings = (NamedItemCollection)row.ParseObject(nameof(specialProductServiceOfferings), new NamedItemCollectionDeserializable()),
            styles = (NamedItemCollection)row.ParseObject(nameof(styles), new NamedItemCollectionDeserializable())
        };
        // The cast selects the Couchbase-side interface for the audit step. The value returned
        // from that step is what the caller receives.
        return ((IDataEntityReadOnly)entity).DeserializeAuditableProperties(row);
    }
    /// <summary>
    /// This is the application-side explicit implementation, with a nullable return. It repeats the
    /// same five-field mapping, so any new Filter field must be added to both initializers to keep
    /// the overloads in step.
    /// </summary>
    Application.Interfaces.Data.IDataDeserializable? Application.Interfaces.Data.IDataDeserializable.Deserialize(IEnumerable<KeyValuePair<string,object>>? row)
    {
        if (row is null) return null;
        var entity = new FilterEntity
        {
            exhibitorBuyingPreferences = (NamedItemCollection)row.ParseObject(nameof(exhibitorBuyingPreferences), new NamedItemCollectionDeserializable()),
            marketId = (int)row.GetDataEntityInt(nameof(marketId)),
            pricePoints = (NamedItemCollection)row.ParseObject(nameof(pricePoints), new NamedItemCollectionDeserializable()),
            specialProductServiceOfferings = (NamedItemCollection)row.ParseObject(nameof(specialProductServiceOfferings), new NamedItemCollectionDeserializable()),
            styles = (NamedItemCollection)row.ParseObject(nameof(styles), new NamedItemCollectionDeserializable())
        };
        // Finishes with the application-side audit extension, not with
        // DeserializeAuditableProperties as the public overload does.
        return entity.DeserializeAuditableEntityProperties(row);
    }
    
    #region explicit interface implementations
    /// <summary>
    /// The Couchbase-side metadata members pass straight through to the inherited properties, so
    /// the interface view and the class share one value.
    /// </summary>
    string? IMetadata.MetaId 
    { 
        get => MetaId; 
        set => MetaId = value; 
    }
    DateTimeOffset? IMetadata.MetaExpiration 
    { 
        get => MetaExpiration; 
        set => MetaExpiration = value; 
    }
    long? IMetadata.MetaSequence 
    { 
        get => MetaSequence; 
        set => MetaSequence = value; 
    }
    bool? IMetadata.MetaIsDeleted 
    { 
        get => MetaIsDeleted; 
        set => MetaIsDeleted = value; 
    }
    string? IMetadata.MetaRevisionId 
    { 
        get => MetaRevisionId; 
        set => MetaRevisionId = value; 
    }
    /// <summary>
    /// The audit members follow the same pass-through pattern for the created, modified and deleted
    /// fields.
    /// </summary>
    string? IAuditable.createdBy 
    { 
        get => this.createdBy; 
        set => this.createdBy = value; 
    }
    DateTimeOffset? IAuditable.createdOn 
    { 
        get => this.createdOn; 
        set => this.createdOn = value; 
    }
    string? IAuditable.deletedBy 
    { 
        get => this.deletedBy; 
        set => this.deletedBy = value; 
    }
    DateTimeOffset? IAuditable.deletedOn 
    { 
        get => this.deletedOn; 
        set => this.deletedOn = value; 
    }
    string? IAuditable.modifiedBy 
    { 
        get => this.modifiedBy; 
        set => this.modifiedBy = value; 
    }
    DateTimeOffset? IAuditable.modifiedOn 
    { 
        get => this.modifiedOn; 
        set => this.modifiedOn = value; 
    }

    /// <summary>
    /// These application-side members target the same inherited properties as the Couchbase-side
    /// ones above. Writing MetaId through one interface, for example, changes what the other
    /// returns.
    /// </summary>
    string? Application.Interfaces.Data.IMetadata.MetaId 
    { 
        get => MetaId; 
        set => MetaId = value; 
    }
    DateTimeOffset? Application.Interfaces.Data.IMetadata.MetaExpiration 
    { 
        get => MetaExpiration; 
        set => MetaExpiration = value; 
    }
    long? Application.Interfaces.Data.IMetadata.MetaSequence 
    { 
        get => MetaSequence; 
        set => MetaSequence = value; 
    }
    bool? Application.Interfaces.Data.IMetadata.MetaIsDeleted 
    { 
        get => MetaIsDeleted; 
        set => MetaIsDeleted = value; 
    }
    string? Application.Interfaces.Data.IMetadata.MetaRevisionId 
    { 
        get => MetaRevisionId; 
        set => MetaRevisionId = value; 
    }
    string? Application.Interfaces.Data.IAuditable.createdBy 
    { 
        get => this.createdBy; 
        set => this.createdBy = value; 
    }
    DateTimeOffset? Application.Interfaces.Data.IAuditable.createdOn 
    { 
        get => this.createdOn; 
        set => this.createdOn = value; 
    }
    string? Application.Interfaces.Data.IAuditable.deletedBy 
    { 
        get => this.deletedBy; 
        set => this.deletedBy = value; 
    }
    DateTimeOffset? Application.Interfaces.Data.IAuditable.deletedOn 
    { 
        get => this.deletedOn; 
        set => this.deletedOn = value; 
    }
    string? Application.Interfaces.Data.IAuditable.modifiedBy 
    { 
        get => this.modifiedBy; 
        set => this.modifiedBy = value; 
    }
    DateTimeOffset? Application.Interfaces.Data.IAuditable.modifiedOn 
    { 
        get => this.modifiedOn; 
        set => this.modifiedOn = value; 
    }
    #endregion
}
