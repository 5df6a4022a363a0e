/*
 * Rebuilds a market content block from a stored row of key/value pairs. It reads the market id,
 * area, sort order and block type by property name, parses the nested data object, and then lets
 * an audit helper fill the audit fields. Two identical builds exist, one for each deserializable
 * interface, and they differ only in which audit helper they end with.
 */
using OblaDor.Maui.Core.Models;
using OblaDor.Maui.Infrastructure.Data.Deserializables;
using OblaDor.Maui.Infrastructure.Data.Extensions;
using Extensions.CouchbaseLite.Extensions;
using Extensions.CouchbaseLite.Models;
using IAppDataDeserializable = OblaDor.Maui.Application.Interfaces.Data.IDataDeserializable;
using IAppDataEntityReadOnly = OblaDor.Maui.Application.Interfaces.Data.IDataEntityReadOnly;

namespace OblaDor.Maui.Infrastructure.Data.Entities;

public class MarketContentBlockEntity : MarketContentBlock, IDataEntityReadOnly, IAppDataEntityReadOnly
{
    public new IDataDeserializable? Deserialize(IEnumerable<KeyValuePair<string, object>> row)
    {
        var entity = row != null
            ? new MarketContentBlockEntity
            {
                marketId = row.GetDataEntityInt(nameof(marketId)),
                area = row.GetDataEntityString(nameof(area)),
                sortOrder = row.GetDataEntityInt(nameof(sortOrder)),
                blockType = row.GetDataEntityString(nameof(blockType)),
                data = row.ParseObject(nameof(data), new MarketContentBlockDetailsDeserializable())
            }
            : null;

        // A null row leaves entity null, so the ?. skips the audit call, row! is never used, and
        // the method returns null.
        return entity?.DeserializeAuditableProperties(row!);
    }

    /// <summary>
    /// This explicit implementation is reached only through an application-layer
    /// IDataDeserializable reference. It repeats the field list above, so a new or changed field
    /// must be edited in both places.
    /// </summary>
    IAppDataDeserializable? IAppDataDeserializable.Deserialize(IEnumerable<KeyValuePair<string, object>> row)
    {
        var entity = row != null
            ? new MarketContentBlockEntity
            {
                marketId = row.GetDataEntityInt(nameof(marketId)),
                area = row.GetDataEntityString(nameof(area)),
                sortOrder = row.GetDataEntityInt(nameof(sortOrder)),
                blockType = row.GetDataEntityString(nameof(blockType)),
                data = row.ParseObject(nameof(data), new MarketContentBlockDetailsDeserializable())
            }
            : null;

        return entity?.DeserializeAuditableEntityProperties(row!);
    }
}
