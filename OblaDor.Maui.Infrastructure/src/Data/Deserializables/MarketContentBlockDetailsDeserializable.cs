/*
 * Assembles a content block's details from one stored row. Strings and the navigateInApp flag are
 * read directly, iconPresets and featuredTiles are nested object lists parsed by their own
 * deserializables, and exhibitor_ids is a plain string list, so one call builds the details
 * together with all their tiles and presets.
 */
using OblaDor.Maui.Core.Models;
using Extensions.CouchbaseLite.Extensions;
using System.Collections.Generic;

namespace OblaDor.Maui.Infrastructure.Data.Deserializables
{
    public class MarketContentBlockDetailsDeserializable : MarketContentBlockDetails, global::Extensions.CouchbaseLite.Models.IDataDeserializable
    {
        public global::Extensions.CouchbaseLite.Models.IDataDeserializable Deserialize(IEnumerable<KeyValuePair<string, object>> row)
        {
            // The exhibitor_ids key is a literal rather than a nameof value, so it stays fixed if
            // the property is renamed. Each object list gets an empty deserializer instance that
            // builds its items, and a null row gives null.
            var result =
                row != null
                    ? new MarketContentBlockDetailsDeserializable
                    {
                        header = row.GetDataEntityString(nameof(MarketContentBlockDetails.header)),
                        uriText = row.GetDataEntityString(nameof(MarketContentBlockDetails.uriText)),
                        uri = row.GetDataEntityString(nameof(MarketContentBlockDetails.uri)),

                        navigateInApp = row.GetDataEntityBoolean(nameof(MarketContentBlockDetails.navigateInApp)),
                        iconPresets = row.ParseObjectArray(nameof(MarketContentBlockDetails.iconPresets), new MarketContentBlockDataIconPresetsDeserializable()),
                        imageUri = row.GetDataEntityString(nameof(MarketContentBlockDetails.imageUri)),
                        featuredTiles = row.ParseObjectArray(nameof(MarketContentBlockDetails.featuredTiles), new MarketContentBlockDataFeaturedContentDeserializable()),
                        exhibitor_ids = row.ParseStringArray("exhibitor_ids")
                    }
                    : null;

            return result;
        }
    }
}
