/*
 * Supplies a fixed, in-memory set of market content blocks in place of a stored source, so callers
 * of the repository interface get predictable data. Each call builds a new array of two blocks,
 * both for market 175 and area "HomeTab": a "MarketPlan" block and an "IconPresets" block carrying
 * four presets. The array is wrapped in a CbLiteCollectionMock so the result has the same
 * collection type a caller would otherwise receive.
 */
using OblaDor.Maui.Application.Interfaces.Repositories;
using OblaDor.Maui.Core.Models;
using OblaDor.Maui.Infrastructure.Data.Collections;
using OblaDor.Maui.Infrastructure.Data.Models;
using System.Collections.Generic;

namespace OblaDor.Maui.Infrastructure.Data.Repositories
{
    /// <summary>
    /// Implements IMarketContentBlockRepository, so it can be registered wherever that interface is
    /// resolved, for example in tests or offline runs.
    /// </summary>
    public class MarketContentBlockRepositoryMock : IMarketContentBlockRepository
    {
        /// <summary>
        /// The returned blocks are the same on every call, whatever user, marketId or area is
        /// passed in.
        /// </summary>
        public IEnumerable<Application.Interfaces.Data.IMarketContentBlockDataModel> GetMarketContentBlockItems(User user, int marketId, string area)
        {
            // The array is typed to the interface rather than to the concrete data model, which
            // matches the collection's element type at the return.
            var items = new Application.Interfaces.Data.IMarketContentBlockDataModel[] {
                new MarketContentBlockDataModel { 
                    // This plan block has no icon presets and leaves every created, modified and
                    // deleted field null. Both blocks use sortOrder 0, so their position in this
                    // array is the only order between them.
                    MarketContentBlock = new MarketContentBlock
                    {
                        area = "HomeTab",
                        blockType = "MarketPlan",
                        marketId = 175,
                        sortOrder = 0,
                        createdBy = null,
                        createdOn = null,
                        deletedBy = null,
                        deletedOn = null,
                        modifiedBy = null,
                        modifiedOn = null,
                        data = new MarketContentBlockDetails
                        {
                            actionText = "See All",
                            actionUri = "https://example.com",
                            iconPresets = null,
                            title = "MARKET PLANS TITLE"
                        }
                    } 
                },
                new MarketContentBlockDataModel {
                    MarketContentBlock = new MarketContentBlock
                    {
                        area = "HomeTab",
                        blockType = "IconPresets",
                        marketId = 175,
                        sortOrder = 0,
                        createdBy = null,
                        createdOn = null,
                        deletedBy = null,
                        deletedOn = null,
                        modifiedBy = null,
                        modifiedOn = null,
                        data = new MarketContentBlockDetails
                        {
                            actionText = "See All",
                            actionUri = "https://example.com/actionUri",
                            iconPresets = new[]
                            {
                                new MarketContentBlockDataIconPresets
                                {
                                    // Each preset pairs a display name with a glyph character and
                                    // a link. The glyph is stored as a single escaped character.
                                    name = "Furniture",
                                    glyph = "\ue9fb",
                                    uri = "https://example.com/icon-preset1"
                                },
                                new MarketContentBlockDataIconPresets
                                {
                                    name = "Gift",
                                    glyph = "\ue9ff",
                                    uri = "https://example.com/icon-preset2"
                                },
                                new MarketContentBlockDataIconPresets
                                {
                                    name = "Home Decor",
                                    glyph = "\ue9eb",
                                    uri = "https://example.com/icon-preset3"
                                },
                                new MarketContentBlockDataIconPresets
                                {
                                    name = "Apparel",
                                    glyph = "\ue9ec",
                                    uri = "https://example.com/icon-preset4"
                                }
                            },
                            title = "TRENDING SEARCH"
                        }
                    }
                }
            };
            // The result is handed back as a collection mock built from a read-only view of the
            // array.
            return new CbLiteCollectionMock<Application.Interfaces.Data.IMarketContentBlockDataModel>(items.AsReadOnly());
        }
    }
}
