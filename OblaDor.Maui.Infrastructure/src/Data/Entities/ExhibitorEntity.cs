/*
 * Turns a stored key/value row into a new ExhibitorEntity and exposes its audit and metadata state
 * through two parallel interface families. Each Deserialize overload ignores the instance it is
 * called on. It builds a fresh entity by reading every field under its property name, passing
 * arrays and nested objects to the row helpers and their deserializables. It then returns whatever
 * that family's audit helper makes of the entity. The cast in the first overload selects the
 * extension-library interface so that the matching audit extension binds. The explicit property
 * blocks at the end all forward to the same inherited members, so both interface views share one
 * state.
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

/// <summary>
/// Row-backed exhibitor profile that serves both data-access interface families; nested objects and
/// arrays are built by their own deserializables.
/// </summary>
public class ExhibitorEntity : Exhibitor, IDataEntityReadOnly, Application.Interfaces.Data.IDataEntityReadOnly
{
    /// <summary>
    /// Extension-library deserializer; a fresh entity is filled from the row and this instance is
    /// left untouched.
    /// </summary>
    public IDataDeserializable Deserialize(IEnumerable<KeyValuePair<string,object>>? row)
    {
        // A null row returns null even though the signature says non-nullable.
        if (row == null)
        {
            // The null-forgiving operator only silences the compiler's nullable warning, so
            // callers of this overload still receive null for a null row and must check for it.
            return null!;
        }
        // Each property is read by its own nameof key, so renaming a property also changes the
        // stored field it is read from.
        var entity = new ExhibitorEntity()
        {
            categories = row.ParseStringArray(nameof(categories)),
            companyInformation = (CompanyInformation)row.ParseObject(nameof(companyInformation), new CompanyInformationDeserializable()),
            contactInfo = (ContactInfo)row.ParseObject(nameof(contactInfo), new ContactInfoDeserializable()),
            exhibitorBuyingPreferences = row.ParseStringArray(nameof(exhibitorBuyingPreferences)),
            exhibitorCoreBrandId = row.GetDataEntityString(nameof(exhibitorCoreBrandId)),
            marketId = row.GetDataEntityInt(nameof(marketId)),
            name = row.GetDataEntityString(nameof(name)),
            pricePoints = row.ParseStringArray(nameof(pricePoints)),
            showSpecials = row.ParseObjectArray(nameof(showSpecials), new ShowSpecialDeserializable()) as ShowSpecial[],
            showrooms = row.ParseObjectArray(nameof(showrooms), new ShowroomDeserializable()) as Showroom[],
            specialProductServiceOfferings = row.ParseStringArray(nameof(specialProductServiceOfferings)),
            styles = row.ParseStringArray(nameof(styles)),
            logo = row.GetDataEntityString(nameof(logo)),
            heroImageUrl = row.GetDataEntityString(nameof(heroImageUrl)),
            newToMarket = row.GetDataEntityBoolean(nameof(newToMarket)),
            defaultBuildingId = row.GetDataEntityString(nameof(defaultBuildingId)),
            defaultFloorNumber = row.GetDataEntityInt(nameof(defaultFloorNumber)),
            hasBrands = row.GetDataEntityBoolean(nameof(hasBrands))
        };
        // Audit and metadata fields are applied after the body so they land on the new entity.
        return ((IDataEntityReadOnly)entity).DeserializeAuditableProperties(row);
    }
    /// <summary>
    /// Application-layer twin; it reads the same fields as the method above.
    /// </summary>
    Application.Interfaces.Data.IDataDeserializable? Application.Interfaces.Data.IDataDeserializable.Deserialize(IEnumerable<KeyValuePair<string,object>>? row)
    {
        // This signature is nullable, so null is returned without suppression; the is null pattern
        // also ignores any user-defined equality operator on the row's type.
        if (row is null) return null;
        // Nested objects are cast directly, so an object of another type from ParseObject throws
        // InvalidCastException, while the arrays use as and come back null instead; for example an
        // object[] holding ShowSpecial items is not a ShowSpecial[] and yields null. The nullable
        // annotations on the casts affect only compiler flow analysis, not the runtime check.
        var entity = new ExhibitorEntity
        {
            categories = row.ParseStringArray(nameof(categories)),
            companyInformation = (CompanyInformation?)row.ParseObject(nameof(companyInformation), new CompanyInformationDeserializable()),
            contactInfo = (ContactInfo?)row.ParseObject(nameof(contactInfo), new ContactInfoDeserializable()),
            exhibitorBuyingPreferences = row.ParseStringArray(nameof(exhibitorBuyingPreferences)),
            exhibitorCoreBrandId = row.GetDataEntityString(nameof(exhibitorCoreBrandId)),
            marketId = row.GetDataEntityInt(nameof(marketId)),
            name = row.GetDataEntityString(nameof(name)),
            pricePoints = row.ParseStringArray(nameof(pricePoints)),
            showSpecials = row.ParseObjectArray(nameof(showSpecials), new ShowSpecialDeserializable()) as ShowSpecial[],
            showrooms = row.ParseObjectArray(nameof(showrooms), new ShowroomDeserializable()) as Showroom[],
            specialProductServiceOfferings = row.ParseStringArray(nameof(specialProductServiceOfferings)),
            styles = row.ParseStringArray(nameof(styles)),
            defaultBuildingId = row.GetDataEntityString(nameof(defaultBuildingId)),
            logo = row.GetDataEntityString(nameof(logo)),
            heroImageUrl = row.GetDataEntityString(nameof(heroImageUrl)),
            newToMarket = row.GetDataEntityBoolean(nameof(newToMarket)),
            defaultFloorNumber = row.GetDataEntityInt(nameof(defaultFloorNumber)),
            hasBrands = row.GetDataEntityBoolean(nameof(hasBrands))
        };
        // The application-layer audit helper fills that layer's audit and metadata fields.
        return entity.DeserializeAuditableEntityProperties(row);
    }
    
    #region explicit interface implementations
    /// <summary>
    /// Forwarding members: both interface views read and write the same inherited properties.
    /// </summary>
    string? IMetadata.MetaId 
    { 
        // The bare MetaId here is the inherited member, not this explicit implementation, because
        // explicit members are reachable only through an interface-typed reference, so the
        // accessor does not call itself.
        get => MetaId; 
        set => MetaId = value; 
    }
    /// <summary>
    /// The expiration is passed through as given, including null, with no conversion between the
    /// interface view and the inherited value.
    /// </summary>
    DateTimeOffset? IMetadata.MetaExpiration 
    { 
        get => MetaExpiration; 
        set => MetaExpiration = value; 
    }
    /// <summary>
    /// The sequence uses the same long? type on both sides, so no narrowing or overflow can occur
    /// in the forwarding.
    /// </summary>
    long? IMetadata.MetaSequence 
    { 
        get => MetaSequence; 
        set => MetaSequence = value; 
    }
    /// <summary>
    /// A deleted flag set through this view is the same value the application view and the
    /// Exhibitor view read.
    /// </summary>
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
    /// The this qualifier still binds to the inherited createdBy rather than to this explicit
    /// member, so reads and writes pass straight through.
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
    /// <summary>
    /// The deletion timestamp is stored independently of MetaIsDeleted; nothing here keeps the two
    /// consistent.
    /// </summary>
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
    /// <summary>
    /// The audit helper called at the end of the first overload can reach these members only
    /// through the extension-library IAuditable view.
    /// </summary>
    DateTimeOffset? IAuditable.modifiedOn 
    { 
        get => this.modifiedOn; 
        set => this.modifiedOn = value; 
    }

    /// <summary>
    /// Application-layer copies of the forwarding members above; keep both sets in step.
    /// </summary>
    string? Application.Interfaces.Data.IMetadata.MetaId 
    { 
        // Reached only after casting to the application IMetadata; it shares storage with the
        // extension-library MetaId above, so a write through one view is read back by the other.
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
    /// <summary>
    /// Any write through this application view, including one made by the application audit helper,
    /// is visible through the extension-library createdBy as well.
    /// </summary>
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
    /// <summary>
    /// A member added to either interface family needs its own forwarding block in that family's
    /// set, mirroring the existing pairs.
    /// </summary>
    DateTimeOffset? Application.Interfaces.Data.IAuditable.modifiedOn 
    { 
        get => this.modifiedOn; 
        set => this.modifiedOn = value; 
    }
    #endregion
}
