/*
 * Maps one featured tile from a stored row: exhibitor id, image and link URIs, header, subheader
 * and sub glyph as strings, and navigateInApp as a boolean.
 * MarketContentBlockDetailsDeserializable passes an instance of it to ParseObjectArray for
 * featuredTiles.
 */
using OblaDor.Maui.Core.Models;
using Extensions.CouchbaseLite.Extensions;
using System.Collections.Generic;

namespace OblaDor.Maui.Infrastructure.Data.Deserializables
{
    /// <summary>
    /// Adds no fields to MarketContentBlockDataFeaturedContent and only supplies the Deserialize
    /// contract.
    /// </summary>
    public class MarketContentBlockDataFeaturedContentDeserializable : MarketContentBlockDataFeaturedContent, global::Extensions.CouchbaseLite.Models.IDataDeserializable
    {
        public global::Extensions.CouchbaseLite.Models.IDataDeserializable Deserialize(IEnumerable<KeyValuePair<string, object>> row)
        {
            // navigateInApp is the only non-string field and goes through GetDataEntityBoolean.
            // All keys are nameof values, so a renamed property needs stored data under the new
            // name, and a null row gives null.
            var result =
                row != null
                    ? new MarketContentBlockDataFeaturedContentDeserializable
                    {
                        exhibitorId = row.GetDataEntityString(nameof(MarketContentBlockDataFeaturedContent.exhibitorId)),
                        imageUri = row.GetDataEntityString(nameof(MarketContentBlockDataFeaturedContent.imageUri)),
                        uri = row.GetDataEntityString(nameof(MarketContentBlockDataFeaturedContent.uri)),
                        
                        navigateInApp = row.GetDataEntityBoolean(nameof(MarketContentBlockDataFeaturedContent.navigateInApp)),
                        tileHeader = row.GetDataEntityString(nameof(MarketContentBlockDataFeaturedContent.tileHeader)),
                        tileSubHeader = row.GetDataEntityString(nameof(MarketContentBlockDataFeaturedContent.tileSubHeader)),
                        tileSubGlyph = row.GetDataEntityString(nameof(MarketContentBlockDataFeaturedContent.tileSubGlyph))
                    }
                    : null;

            return result;
        }
    }
}
