/*
 * Maps a product scan between its model and key/value rows, covering the market, profile and
 * plan-item links plus a nested product object. Deserialize builds the entity from the row and
 * finishes with an auditable-properties extension. Serialize writes the flat keys, adds the
 * product only when it is set, and then appends audit data.
 */
using OblaDor.Maui.Core.Models;
using OblaDor.Maui.Infrastructure.Data.Deserializables;
using OblaDor.Maui.Infrastructure.Data.Extensions;
using Extensions.CouchbaseLite.Extensions;
using Extensions.CouchbaseLite.Models;

namespace OblaDor.Maui.Infrastructure.Data.Entities;

public class ProductScanEntity : ProductScan, IDataEntityReadWrite, Application.Interfaces.Data.IDataEntityReadWrite
{
    /// <summary>
    /// A null row returns null. A ProductSerializeable instance is handed to ParseObject for the
    /// nested product, and the final value comes from DeserializeAuditableProperties.
    /// </summary>
    public IDataDeserializable? Deserialize(IEnumerable<KeyValuePair<string, object>>? row)
    {
        var entity = row == null
            ? null
            : new ProductScanEntity
                {
                    // Extract unique properties from the Entity
                    marketId = row.GetDataEntityInt("marketId"),
                    profileId = row.GetDataEntityString("profileId"),
                    marketPlanItem_id = row.GetDataEntityString("marketPlanItem_id"),
                    product = row.ParseObject("product", new ProductSerializeable())
                };
        return entity?.DeserializeAuditableProperties(row);
    }

    /// <summary>
    /// Explicit implementation for the Application.Interfaces.Data interface. It uses the same
    /// field reads as above but completes through DeserializeAuditableEntityProperties.
    /// </summary>
    Application.Interfaces.Data.IDataDeserializable? Application.Interfaces.Data.IDataDeserializable.Deserialize(IEnumerable<KeyValuePair<string, object>>? row)
    {
        var entity = row == null
            ? null
            : new ProductScanEntity
                {
                    // Extract unique properties from the Entity
                    marketId = row.GetDataEntityInt("marketId"),
                    profileId = row.GetDataEntityString("profileId"),
                    marketPlanItem_id = row.GetDataEntityString("marketPlanItem_id"),
                    product = row.ParseObject("product", new ProductSerializeable())
                };
        return entity?.DeserializeAuditableEntityProperties(row);
    }

    public IDictionary<string, object> Serialize()
    {
        var data = new Dictionary<string, object>
                   {
                       // Serialize the unique properties and add them to the dictionary
                       { "marketId", marketId! },
                       { "profileId", profileId ?? default! },
                       { "marketPlanItem_id", marketPlanItem_id ?? default! },
                   };
        // A null product leaves the key out. When it is set, it is cast to ProductSerializeable,
        // the type given to ParseObject on read, and stored as that object's own serialized
        // dictionary.
        if (product is not null)
            data.Add("product", ((ProductSerializeable)product).Serialize());

        return data.SerializeAuditableProperties(this);
    }
}
