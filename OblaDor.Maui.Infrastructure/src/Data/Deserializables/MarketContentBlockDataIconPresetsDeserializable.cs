/*
 * Reads one icon preset from a stored row: name, glyph and uri as strings, and navigateInApp as a
 * boolean. MarketContentBlockDetailsDeserializable passes an instance of it to ParseObjectArray
 * for iconPresets.
 */
using OblaDor.Maui.Core.Models;
using Extensions.CouchbaseLite.Extensions;
using System.Collections.Generic;

namespace OblaDor.Maui.Infrastructure.Data.Deserializables
{
    public class MarketContentBlockDataIconPresetsDeserializable : MarketContentBlockDataIconPresets, global::Extensions.CouchbaseLite.Models.IDataDeserializable
    {
        public global::Extensions.CouchbaseLite.Models.IDataDeserializable Deserialize(IEnumerable<KeyValuePair<string, object>> row)
        {
            // A null row yields null rather than an empty preset. Keys come from nameof, so they
            // track the property names.
            var result =
                row != null
                    ? new MarketContentBlockDataIconPresetsDeserializable
                    {
                        name = row.GetDataEntityString(nameof(MarketContentBlockDataIconPresets.name)),
                        glyph = row.GetDataEntityString(nameof(MarketContentBlockDataIconPresets.glyph)),
                        uri = row.GetDataEntityString(nameof(MarketContentBlockDataIconPresets.uri)),
                        
                        navigateInApp = row.GetDataEntityBoolean(nameof(MarketContentBlockDataIconPresets.navigateInApp))
                    }
                    : null;

            return result;
        }
    }
}
