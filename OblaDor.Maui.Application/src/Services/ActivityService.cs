/*
 * Records user activities through the activity repository and reports whether a market plan item
 * has any. CreateActivity builds an Activity from its arguments, stores the enum type as its name
 * string, and saves it. For manual check-ins it first looks up an existing record and refuses to
 * save a second one.
 */
using OblaDor.Maui.Application.Interfaces.Repositories;
using OblaDor.Maui.Application.Interfaces.Services;
using OblaDor.Maui.Core.Models;

namespace OblaDor.Maui.Application.Services
{
    /// <inheritdoc />
    public class ActivityService : IActivityService
    {
        private readonly IActivityRepository _activityRepository;

        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="activityRepository">An assigned <see cref="IActivityRepository" />.</param>
        public ActivityService(IActivityRepository activityRepository)
        {
            _activityRepository = activityRepository;
        }

        /// <inheritdoc />
        public void CreateActivity(string profileId, int marketId, string marketPlanItemId, ActivityType activityType, string activityTypeId = null)
        {
            // Only ManualCheckin is deduplicated; any other type saves a new record on every call,
            // even with identical arguments.
            if (activityType is ActivityType.ManualCheckin)
            {
                // Ensure we don't create a duplicate ManualCheckin for this user, market, and item
                var existingActivity = _activityRepository.GetActivity(profileId, marketId, marketPlanItemId, activityType);
                if (existingActivity is not null)
                {
                    // The visit-marking methods of MarketPlanService surface this exception when
                    // the same profile checks in to the same market plan item twice.
                    throw new InvalidDataException($"ManualCheckin activity already exists with profileId: {profileId}, marketId: {marketId}, marketPlanItemId: {marketPlanItemId}");
                }
            }

            var activity = new Activity
            {
                profileId = profileId,
                marketId = marketId,
                marketPlanItem_id = marketPlanItemId,
                activityType = activityType.ToString(),
                activityType_id = activityTypeId
            };

            _activityRepository.Save(activity);
        }

        /// <inheritdoc />
        public bool HasActivities(string marketPlanItemId)
        {
            return _activityRepository.HasActivities(marketPlanItemId);
        }
    }
}
