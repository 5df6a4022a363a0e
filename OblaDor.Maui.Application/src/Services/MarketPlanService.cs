/*
 * Maintains a user's plan for one market: one MarketPlan per profile and market, plus one
 * MarketPlanItem per exhibitor holding saved brand ids, a note and an optional schedule. Add, note
 * and visit operations call EnsureMarketPlanExists first, then find or create the item, which
 * takes the plan's MetaId. The plan and item are therefore created on demand in that order.
 * Removals ask the activity service whether an item has activity and refuse to delete it if so.
 * The visit methods record a ManualCheckin through the same service. Listing queries go to the
 * repository after sort types are checked.
 */
using OblaDor.Maui.Application.Common;
using OblaDor.Maui.Application.Interfaces.Data;
using OblaDor.Maui.Application.Interfaces.Repositories;
using OblaDor.Maui.Application.Interfaces.Services;
using OblaDor.Maui.Core.Models;
using System.ComponentModel;

namespace OblaDor.Maui.Application.Services
{
    /// <inheritdoc />
    public class MarketPlanService : IMarketPlanService
    {
        private readonly IMarketPlanRepository _marketPlanRepository;
        private readonly IActivityService _activityService;
        private readonly IBrandRepository _brandRepository;

        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="marketPlanRepository">An assigned <see cref="IMarketPlanRepository" />.</param>
        /// <param name="activityService">An assigned <see cref="IActivityService" />.</param>
        /// <param name="brandRepository">An assigned <see cref="IBrandRepository" />.</param>
        public MarketPlanService(IMarketPlanRepository marketPlanRepository, IActivityService activityService, IBrandRepository brandRepository)
        {
            _marketPlanRepository = marketPlanRepository;
            _activityService = activityService;
            _brandRepository = brandRepository;
        }

        /// <inheritdoc />
        public string AddBrandToMarketPlan(string profileId, int marketId, string brandId)
        {
            // The brand must exist and belong to the requested market; either failure throws
            // InvalidDataException before anything is created.
            var brand = _brandRepository.GetBrand(brandId) ?? throw new InvalidDataException($"Brand does not exist with brandId: {brandId}");
            if (brand.marketId != marketId)
            {
                throw new InvalidDataException($"Brand {brandId} belongs to marketId {brand.marketId}, but expected marketId {marketId}");
            }

            // The plan is ensured before the item lookup, so a plan can be saved even when this
            // call later throws for a duplicate brand.
            var marketPlanModel = EnsureMarketPlanExists(profileId, marketId);

            // Items are keyed by the brand's exhibitor, so every brand of one exhibitor shares a
            // single item.
            var marketPlanItem = _marketPlanRepository.GetMarketPlanItem(profileId, marketId, brand.exhibitor_id);
            if (marketPlanItem is null)
            {
                // A new item for an exhibitor brand starts with an empty brand_ids list, while any
                // other brand starts the list with its own id. Casting isExhibitorBrand to bool
                // throws InvalidOperationException if it is null.
                marketPlanItem = new MarketPlanItem
                {
                    profileId = profileId,
                    marketId = marketId,
                    exhibitor_id = brand.exhibitor_id,
                    marketPlan_id = marketPlanModel.MetaId,
                    brand_ids = ((bool)brand.isExhibitorBrand) ? [] : [brandId],
                };
                // The MetaId is read from the item returned by the save, so callers get the id of
                // the stored record.
                return _marketPlanRepository.SaveMarketPlanItem(marketPlanItem).MetaId;
            }
            else if (!(bool)brand.isExhibitorBrand)
            {
                // On an existing item a regular brand is appended: brand_ids ["b1"] plus "b2"
                // becomes ["b1", "b2"], while adding "b1" again throws. A null list is treated as
                // empty.
                var brandIds = marketPlanItem.brand_ids ?? [];
                if (brandIds.Contains(brandId))
                {
                    throw new InvalidDataException($"Brand {brandId} already exists in MarketPlanItem {marketPlanItem}.");
                }
                marketPlanItem.brand_ids = [.. brandIds, brandId];
                return _marketPlanRepository.SaveMarketPlanItem(marketPlanItem).MetaId;
            }

            // Reached only when the item already exists and the brand is an exhibitor brand.
            throw new InvalidOperationException($"Cannot add an ExhibitorBrand as a brand to a market plan. The exhibitor has already been added.");
        }

        /// <inheritdoc />
        public string AddExhibitorToMarketPlan(string profileId, int marketId, string exhibitorId)
        {
            // The same existence and market checks as AddBrandToMarketPlan, applied to the
            // exhibitor.
            var exhibitor = _brandRepository.GetExhibitor(exhibitorId) ?? throw new InvalidDataException($"Exhibitor does not exist with exhibitorId: {exhibitorId}");
            if (exhibitor.marketId != marketId)
            {
                throw new InvalidDataException($"Exhibitor {exhibitorId} belongs to marketId {exhibitor.marketId}, but expected marketId {marketId}");
            }

            var marketPlanModel = EnsureMarketPlanExists(profileId, marketId);

            var marketPlanItem = _marketPlanRepository.GetMarketPlanItem(profileId, marketId, exhibitorId);
            // Adding an exhibitor that is already on the plan throws, unlike
            // EnsureMarketPlanItemExists, which returns the existing item.
            if (marketPlanItem is not null)
            {
                throw new InvalidOperationException($"Exhibitor already exists in the market plan.");
            }
            marketPlanItem = new MarketPlanItem
            {
                profileId = profileId,
                marketId = marketId,
                exhibitor_id = exhibitorId,
                marketPlan_id = marketPlanModel.MetaId,
                brand_ids = [],
            };
            return _marketPlanRepository.SaveMarketPlanItem(marketPlanItem).MetaId;
        }

        /// <inheritdoc />
        public MarketPlan EnsureMarketPlanExists(string profileId, int marketId)
        {
            // Returns the stored plan when one exists; otherwise it returns the plan given back by
            // SaveMarketPlan, which callers rely on for its MetaId.
            var marketPlanModel = _marketPlanRepository.GetMarketPlan(profileId, marketId);
            if (marketPlanModel is not null)
            {
                return marketPlanModel;
            }

            marketPlanModel = new MarketPlan { profileId = profileId, marketId = marketId };
            return _marketPlanRepository.SaveMarketPlan(marketPlanModel);
        }

        /// <inheritdoc />
        public MarketPlanItem EnsureMarketPlanItemExists(string profileId, int marketId, string exhibitorId, string marketPlanId)
        {
            // marketPlanId is used only when a new item is created; an existing item is returned
            // as found.
            var marketPlanItem = _marketPlanRepository.GetMarketPlanItem(profileId, marketId, exhibitorId);
            if (marketPlanItem is not null)
            {
                return marketPlanItem;
            }

            marketPlanItem = new MarketPlanItem
            {
                profileId = profileId,
                marketId = marketId,
                exhibitor_id = exhibitorId,
                marketPlan_id = marketPlanId,
                brand_ids = []
            };
            return _marketPlanRepository.SaveMarketPlanItem(marketPlanItem);
        }

        /// <inheritdoc />
        public IEnumerable<IMarketPlanTabItemDataModel> GetMarketPlanCardItems(User user, int marketId)
        {
            return _marketPlanRepository.GetMarketPlanCardItems(user, marketId);
        }

        /// <inheritdoc />
        public IMarketPlanItemDataModel GetMarketPlanItemDataModel(string marketPlanItemId)
        {
            return _marketPlanRepository.GetMarketPlanItemDataModel(marketPlanItemId);
        }

        /// <inheritdoc />
        public IMarketPlanItemDataModel GetMarketPlanItemDataModel(string profileId, int marketId, string exhibitorId)
        {
            return _marketPlanRepository.GetMarketPlanItemDataModel(profileId, marketId, exhibitorId);
        }

        /// <inheritdoc />
        public IEnumerable<IMarketPlanItemDataModel> GetMarketPlanItemDataModels(string profileId, int marketId, params string[] exhibitorIds)
        {
            return _marketPlanRepository.GetMarketPlanItemDataModels(profileId, marketId, exhibitorIds);
        }

        /// <inheritdoc />
        public IEnumerable<IMarketPlanTabItemDataModel> GetMarketPlanTabGroups(User user, int marketId, string exhibitorNameFilter, MarketPlanSortType sortType, DateTimeOffset? dateTimeOffset = null)
        {
            ArgumentNullException.ThrowIfNull(user, nameof(user));

            // Tab groups reject the two exhibitor-level sorts, name ascending and added-on
            // descending, with InvalidEnumArgumentException. GetMarketPlanTabItems rejects the two
            // building-and-floor sorts instead, so these four sorts are split between the two
            // views.
            return sortType.Equals(MarketPlanSortType.ExhibitorNameAscending) || sortType == MarketPlanSortType.ExhibitorAddedToMarketPlanOnDescending
                ? throw new InvalidEnumArgumentException(nameof(sortType), (int)sortType, typeof(MarketPlanSortType))
                : _marketPlanRepository.GetMarketPlanTabGroups(user, marketId, exhibitorNameFilter, sortType, dateTimeOffset);
        }

        /// <inheritdoc />
        public IEnumerable<IMarketPlanTabItemDataModel> GetMarketPlanTabItems(User user, int marketId, string exhibitorNameFilter, MarketPlanSortType sortType, DateTimeOffset? dateTimeOffset = null)
        {
            ArgumentNullException.ThrowIfNull(user, nameof(user));

            return sortType.Equals(MarketPlanSortType.BuildingAscendingFloorAscending) || sortType == MarketPlanSortType.BuildingDescendingFloorDescending
                ? throw new InvalidEnumArgumentException(nameof(sortType), (int)sortType, typeof(MarketPlanSortType))
                : _marketPlanRepository.GetMarketPlanTabItems(user, marketId, exhibitorNameFilter, sortType, dateTimeOffset);
        }

        /// <inheritdoc />
        public void RemoveBrandFromMarketPlan(string profileId, int marketId, string brandId)
        {
            var brand = _brandRepository.GetBrand(brandId) ?? throw new InvalidDataException($"Brand does not exist with brandId: {brandId}");
            var exhibitorId = brand.exhibitor_id;

            var marketPlanItem = _marketPlanRepository.GetMarketPlanItem(profileId, marketId, exhibitorId) ?? throw new InvalidDataException($"MarketPlanItem does not exist with profileId: {profileId}, marketId: {marketId}, exhibitorId: {exhibitorId}");
            var brandIds = marketPlanItem.brand_ids?.ToList() ?? [];
            // Value throws InvalidOperationException when isExhibitorBrand is null.
            var isExhibitorBrand = brand.isExhibitorBrand.Value;
            // Removing an exhibitor brand, or any brand from an item with no brand ids, deletes
            // the whole item. This happens only when the activity service reports no activities
            // for it.
            if (isExhibitorBrand || brandIds.Count == 0)
            {
                if (_activityService.HasActivities(marketPlanItem.MetaId))
                {
                    throw new InvalidOperationException("Cannot remove brand from market plan because it has associated activities.");
                }
                _marketPlanRepository.DeleteMarketPlanItem(marketPlanItem);
            }
            else
            {
                // Otherwise only this brand id is removed: ["b1", "b2"] minus "b1" saves ["b2"].
                // An id not in the list leaves it unchanged, but the item is still saved. Removing
                // the last id keeps the item with an empty list.
                brandIds.Remove(brandId);
                marketPlanItem.brand_ids = [.. brandIds];
                _marketPlanRepository.SaveMarketPlanItem(marketPlanItem);
            }
        }

        /// <inheritdoc />
        public void RemoveExhibitorFromMarketPlan(string profileId, int marketId, string exhibitorId)
        {
            // The item must exist, and deletion is refused while any activity is linked to its
            // MetaId.
            var marketPlanItem = _marketPlanRepository.GetMarketPlanItem(profileId, marketId, exhibitorId) ?? throw new InvalidDataException($"MarketPlanItem does not exist with profileId: {profileId}, marketId: {marketId}, exhibitorId: {exhibitorId}");
            if (_activityService.HasActivities(marketPlanItem.MetaId))
            {
                throw new InvalidOperationException("Cannot remove exhibitor from market plan because it has associated activities.");
            }
            _marketPlanRepository.DeleteMarketPlanItem(marketPlanItem);
        }

        /// <inheritdoc />
        public void SaveNote(string profileId, int marketId, string exhibitorId, string noteValue)
        {
            // A null or empty note throws before any plan or item is created.
            if (string.IsNullOrEmpty(noteValue))
            {
                throw new InvalidDataException("Note is required");
            }
            // Saving a note creates the plan and item for this exhibitor when they are missing, so
            // noting an exhibitor adds it to the plan.
            var marketPlanModel = EnsureMarketPlanExists(profileId, marketId);
            var marketPlanItem = EnsureMarketPlanItemExists(profileId, marketId, exhibitorId, marketPlanModel.MetaId);
            if (marketPlanItem.notes != null && marketPlanItem.notes.Length > 0)
            {
                // Only the first note is used: its value is overwritten in place and its other
                // fields stay as they were. An item with no notes gets a single new note with a
                // fresh id and the current UTC time.
                var existing = marketPlanItem.notes.FirstOrDefault();
                existing.value = noteValue;
            }
            else
            {
                var note = new Note
                {
                    id = Guid.NewGuid().ToString(),
                    value = noteValue,
                    modifiedOn = DateTimeOffset.UtcNow
                };
                marketPlanItem.notes = [note];
            }
            _marketPlanRepository.SaveMarketPlanItem(marketPlanItem);
        }

        /// <inheritdoc />
        public void ScheduleMarketPlanItem(string marketPlanItemId, DateTime datetime)
        {
            // DateTime.MinValue, the default of an unset DateTime, is treated as no value.
            if (datetime == DateTime.MinValue)
            {
                throw new ArgumentException("Date and time must be provided.", nameof(datetime));
            }

            // Marking the kind Unspecified lets the DateTimeOffset constructor accept a zero
            // offset for any input kind; a Local value in a zone with a non-zero offset would
            // otherwise throw. The clock reading is kept as is, so 14:30 of any kind is stored as
            // 14:30 +00:00, with no time-zone conversion.
            var utcRenderingTime = new DateTimeOffset(DateTime.SpecifyKind(datetime, DateTimeKind.Unspecified), TimeSpan.Zero);
            var marketPlanItemModel = _marketPlanRepository.GetMarketPlanItem(marketPlanItemId) ?? throw new InvalidDataException($"MarketPlanItem does not exist with marketPlanItemId: {marketPlanItemId}");
            // The first scheduling stamps createdOn; rescheduling only changes dateTime, so
            // createdOn keeps the time of the first scheduling.
            if (marketPlanItemModel.schedule is null)
            {
                marketPlanItemModel.schedule = new Schedule
                {
                    dateTime = utcRenderingTime,
                    createdOn = DateTimeOffset.UtcNow
                };
            }
            else
            {
                marketPlanItemModel.schedule.dateTime = utcRenderingTime;
            }

            _marketPlanRepository.SaveMarketPlanItem(marketPlanItemModel);
        }

        /// <inheritdoc />
        public void UnscheduleMarketPlanItem(string marketPlanItemId)
        {
            var marketPlanItemModel = _marketPlanRepository.GetMarketPlanItem(marketPlanItemId) ?? throw new InvalidDataException($"MarketPlanItem does not exist with marketPlanItemId: {marketPlanItemId}");
            // Clearing the schedule saves the item even if it had none.
            marketPlanItemModel.schedule = null;

            _marketPlanRepository.SaveMarketPlanItem(marketPlanItemModel);
        }

        /// <inheritdoc />
        public void SetExhibitorAsVisited(string profileId, int marketId, string exhibitorId)
        {
            // Marking an exhibitor as visited adds it to the plan first when needed, so the
            // check-in always has an item id to refer to.
            var marketPlanModel = EnsureMarketPlanExists(profileId, marketId);
            var marketPlanItem = EnsureMarketPlanItemExists(profileId, marketId, exhibitorId, marketPlanModel.MetaId);

            // A second check-in for the same item throws InvalidDataException from
            // ActivityService.CreateActivity.
            _activityService.CreateActivity(profileId, marketId, marketPlanItem.MetaId, ActivityType.ManualCheckin);
        }

        /// <inheritdoc />
        public void SetMarketPlanItemAsVisited(string marketPlanItemId)
        {
            var marketPlanItemModel = _marketPlanRepository.GetMarketPlanItem(marketPlanItemId) ?? throw new InvalidDataException($"MarketPlanItem does not exist with marketPlanItemId: {marketPlanItemId}");

            // Profile and market are read from the stored item, so the caller needs only the item
            // id; a repeat check-in throws just as in SetExhibitorAsVisited.
            _activityService.CreateActivity(marketPlanItemModel.profileId, (int)marketPlanItemModel.marketId, marketPlanItemId, ActivityType.ManualCheckin);
        }
    }
}
