/*
 * Turns a market content block from data into display fields, icon presets and featured tiles, and
 * keeps each tile's IsAddedToPlan in step with a live collection of market plan items. Update can
 * run many times on one instance: it clears and refills the two collections, disposes the previous
 * live subscription, and opens a new one for the current exhibitors. The live collection raises
 * CollectionChanged, and the handler re-marks every tile against it. Dispose tears down that
 * subscription.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using OblaDor.Maui.Application.Extensions;
using OblaDor.Maui.Application.Interfaces.Collections;
using OblaDor.Maui.Application.Interfaces.Data;
using OblaDor.Maui.Application.Interfaces.Services;
using OblaDor.Maui.Application.Models;
using OblaDor.Maui.Core.Models;
using Microsoft.Extensions.Logging;

namespace OblaDor.Maui.Models
{

    public class MarketContentBlockModel : IDisposable
    {
        public String MetaId { get; set; }
        public Int32? MarketId { get; set; }
        public MarketContentBlockArea Area { get; set; }
        public Int32? SortOrder { get; set; }
        public String TypeString { get; set; }
        public MarketContentBlockType Type { get; set; }
        public String Header { get; set; }
        public String UriText { get; set; }

        public MarketContentBlockUri MarketContentBlockUri { get; set; } = new MarketContentBlockUri();

        public String[] ExhibitorIds { get; set; }
        public ObservableCollection<MarketContentBlockCardIconPresets> IconPresets { get; set; } = new ObservableCollection<MarketContentBlockCardIconPresets>();
        public String ImageUri { get; set; }
        public ObservableCollection<MarketContentBlockCardFeaturedContent> FeaturedTiles { get; set; } = new ObservableCollection<MarketContentBlockCardFeaturedContent>();

        private readonly String _profileId;
        private readonly Int32 _marketId;
        private readonly IMarketPlanService _marketPlanService;
        private readonly ILiveService _liveService;
        private readonly EventHandler<Exception> _errorHandler;
        private readonly ILogger _logger;
        private IObservableDisposableCollection<MarketPlanItemModel> _marketPlanItems;

        /// <summary>
        /// Dependencies are stored before Update runs, since Update uses the profile, market,
        /// services and error handler to open the live collection; the logger may be left null, and
        /// Dispose checks it before logging.
        /// </summary>
        public MarketContentBlockModel(
            IMarketContentBlockDataModel dataModel,
            String profileId,
            Int32 marketId,
            IMarketPlanService marketPlanService,
            ILiveService liveService,
            EventHandler<Exception> errorHandler,
            ILogger logger = default)
        {
            _profileId = profileId;
            _marketId = marketId;
            _marketPlanService = marketPlanService;
            _liveService = liveService;
            _errorHandler = errorHandler;
            _logger = logger;

            this.Update(dataModel);
        }

        public void Update(IMarketContentBlockDataModel dataModel)
        {
            this.MetaId = dataModel.MarketContentBlock?.MetaId;
            this.MarketId = dataModel.MarketContentBlock?.marketId;
            // Area and Type are reset to Unknown on each call and changed only when the source
            // string parses as the enum, so a missing or unknown value never keeps a stale one.
            this.Area = MarketContentBlockArea.Unknown;

            if (dataModel.MarketContentBlock?.area != null)
            {
                if (Enum.TryParse(dataModel.MarketContentBlock?.area, out MarketContentBlockArea areaEnum))
                {
                    this.Area = areaEnum;
                }
            }

            this.SortOrder = dataModel.MarketContentBlock?.sortOrder;
            this.Type = MarketContentBlockType.Unknown;

            if (dataModel.MarketContentBlock?.blockType != null)
            {
                // TypeString is assigned only when blockType is present, so a later Update without
                // one keeps the earlier text.
                this.TypeString = dataModel.MarketContentBlock.blockType;
                if (Enum.TryParse(dataModel.MarketContentBlock.blockType, out MarketContentBlockType typeEnum))
                {
                    this.Type = typeEnum;
                }
            }

            this.Header = dataModel.MarketContentBlock?.data?.header;
            this.UriText = dataModel.MarketContentBlock?.data?.uriText;
            this.MarketContentBlockUri.Uri = dataModel.MarketContentBlock?.data?.uri;
            this.MarketContentBlockUri.NavigateInApp = dataModel.MarketContentBlock?.data?.navigateInApp;
            this.ExhibitorIds = dataModel.MarketContentBlock?.data?.exhibitor_ids;
            // The collections are cleared and refilled rather than replaced, so anything bound to
            // these instances sees the changes.
            this.IconPresets.Clear();

            if (dataModel.MarketContentBlock?.data?.iconPresets != null)
            {
                foreach (MarketContentBlockDataIconPresets presets in dataModel.MarketContentBlock.data.iconPresets)
                {
                    this.IconPresets.Add(new MarketContentBlockCardIconPresets(presets));
                }
            }

            this.ImageUri = dataModel.MarketContentBlock?.data?.imageUri;
            this.FeaturedTiles.Clear();

            if (dataModel.MarketContentBlock?.data?.featuredTiles != null)
            {
                foreach (MarketContentBlockDataFeaturedContent tile in dataModel.MarketContentBlock.data.featuredTiles)
                {
                    this.FeaturedTiles.Add(new MarketContentBlockCardFeaturedContent(tile));
                }
            }

            // Establish live market plan subscription
            var exhibitorIds = this.FeaturedTiles
                .Where(tile => !String.IsNullOrEmpty(tile.ExhibitorId))
                .Select(tile => tile.ExhibitorId)
                .Distinct()
                .ToArray();

            // Any earlier live collection is detached and disposed before a new one is made, so a
            // repeated Update never leaves two subscriptions feeding the tiles. Example: tiles
            // with ids A, B, A and one empty id give the query ids A and B.
            this.DisposeMarketPlanItems();

            // With no exhibitor ids no collection is created, and _marketPlanItems stays null
            // until a later Update finds some.
            if (exhibitorIds.Any())
            {
                // The query is limited to this profile, market and the distinct exhibitor ids;
                // each result is wrapped by ToMarketPlanItemModel, and failures go to the supplied
                // error handler.
                _marketPlanItems = _liveService.CreateLiveCollection
                <IMarketPlanItemDataModel, MarketPlanItemModel>(
                    results: _marketPlanService.GetMarketPlanItemDataModels(_profileId, _marketId, exhibitorIds),
                    logger: _logger,
                    parser: ToMarketPlanItemModel,
                    errorHandler: _errorHandler
                );

                _marketPlanItems.CollectionChanged += this.MarketPlanItemsOnCollectionChanged;
            }
        }

        private void DisposeMarketPlanItems()
        {
            if (_marketPlanItems != null)
            {
                _marketPlanItems.CollectionChanged -= this.MarketPlanItemsOnCollectionChanged;
                _marketPlanItems.Dispose();
                _marketPlanItems = null;
            }
        }

        /// <summary>
        /// Tiles change only when this handler runs; until then they keep the false set at
        /// construction.
        /// </summary>
        private void MarketPlanItemsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Mark the items that were in the market plan item dataset.
            if (_marketPlanItems == null)
            {
                return;
            }

            foreach (MarketContentBlockCardFeaturedContent featuredTile in FeaturedTiles)
            {
                // A tile is marked when any plan item has the same market, profile and exhibitor,
                // so tiles sharing an exhibitor get the same value. Example: if the plan holds A,
                // both A tiles become true and B stays false.
                featuredTile.IsAddedToPlan = _marketPlanItems.Any(mpi => mpi.MarketId == _marketId && mpi.ProfileId == _profileId && mpi.ExhibitorId == featuredTile.ExhibitorId);
            }
        }

        /// <summary>
        /// Generic transform of <see cref="IMarketPlanItemDataModel"/> to <see cref="MarketPlanItemModel"/>.
        /// </summary>
        private MarketPlanItemModel ToMarketPlanItemModel(IMarketPlanItemDataModel dataModel, Int32 index) => new MarketPlanItemModel(dataModel);

        /// <summary>
        /// Calling this again does nothing beyond logging, since the live collection is already
        /// null.
        /// </summary>
        public void Dispose()
        {
            _logger?.LogDisposing<MarketContentBlockModel>(this);

            this.DisposeMarketPlanItems();

            _logger?.LogDisposed<MarketContentBlockModel>(this);
        }
    }
}
