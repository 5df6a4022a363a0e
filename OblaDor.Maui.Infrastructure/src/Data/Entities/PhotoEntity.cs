/*
 * Converts photo records between the Photo model and key/value rows. Both Deserialize methods copy
 * the market, profile, blob, local, plan-item, note and URL values from a row into a new
 * PhotoEntity. They then pass it through an auditable-properties extension. Serialize writes the
 * same keys and finishes with SerializeAuditableProperties. Every field is read as a flat value,
 * with no nested objects to convert.
 */
using OblaDor.Maui.Core.Models;
using OblaDor.Maui.Infrastructure.Data.Extensions;
using Extensions.CouchbaseLite.Extensions;
using Extensions.CouchbaseLite.Models;

namespace OblaDor.Maui.Infrastructure.Data.Entities;

public class PhotoEntity : Photo, IDataEntityReadWrite, Application.Interfaces.Data.IDataEntityReadWrite
{
    /// <summary>
    /// This is declared explicitly because adding the Photo constructor removes the implicit
    /// parameterless one, and the object initializers in both Deserialize methods depend on it.
    /// </summary>
    public PhotoEntity() { }

    /// <summary>
    /// Wraps an existing Photo so it can be serialized. What gets copied is decided by the Photo
    /// base constructor.
    /// </summary>
    public PhotoEntity(Photo photo) : base(photo) { }

    /// <summary>
    /// A null row returns null. Otherwise each field is read by its key, and the method returns the
    /// result of DeserializeAuditableProperties on the new entity and the same row.
    /// </summary>
    public IDataDeserializable? Deserialize(IEnumerable<KeyValuePair<string, object>>? row)
    {
        var entity = row == null
            ? null
            : new PhotoEntity
                {
                    // Extract unique properties from the Entity
                    marketId = row.GetDataEntityInt("marketId"),
                    profileId = row.GetDataEntityString("profileId"),
                    blobPhoto_id = row.GetDataEntityString("blobPhoto_id"),
                    localId = row.GetDataEntityString("localId"),
                    marketPlanItem_id = row.GetDataEntityString("marketPlanItem_id"),
                    note = row.GetDataEntityString("note"),
                    url = row.GetDataEntityString("url"),
                };
        return entity?.DeserializeAuditableProperties(row);
    }

    /// <summary>
    /// Explicit implementation for the Application.Interfaces.Data interface. It uses the same key
    /// mapping as the public method but ends with DeserializeAuditableEntityProperties instead.
    /// </summary>
    Application.Interfaces.Data.IDataDeserializable? Application.Interfaces.Data.IDataDeserializable.Deserialize(IEnumerable<KeyValuePair<string, object>>? row)
    {
        var entity = row == null
            ? null
            : new PhotoEntity
                {
                    // Extract unique properties from the Entity
                    marketId = row.GetDataEntityInt("marketId"),
                    profileId = row.GetDataEntityString("profileId"),
                    blobPhoto_id = row.GetDataEntityString("blobPhoto_id"),
                    localId = row.GetDataEntityString("localId"),
                    marketPlanItem_id = row.GetDataEntityString("marketPlanItem_id"),
                    note = row.GetDataEntityString("note"),
                    url = row.GetDataEntityString("url"),
                };
        return entity?.DeserializeAuditableEntityProperties(row);
    }

    /// <summary>
    /// Every key is added whether or not its field is set. The ?? default! fallbacks keep the entry
    /// present instead of leaving it out.
    /// </summary>
    public IDictionary<string, object> Serialize()
    {
        var data = new Dictionary<string, object>
                   {
                       // Serialize the unique properties and add them to the dictionary
                       { "marketId", marketId! },
                       { "profileId", profileId ?? default! },
                       { "blobPhoto_id", blobPhoto_id ?? default! },
                       { "localId", localId ?? default! },
                       { "marketPlanItem_id", marketPlanItem_id ?? default! },
                       { "note", note ?? default! },
                       { "url", url ?? default! },
                   };
        
        // The audit data is appended last by the shared extension, which receives this entity
        // along with the dictionary built so far.
        return data.SerializeAuditableProperties(this);
    }
}
