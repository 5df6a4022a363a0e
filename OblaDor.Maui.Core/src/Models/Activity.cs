/*
 * Entity subtype for an activity record tied to a market, a profile and a market plan item through
 * ids. The copy constructor first copies the Entity fields through base(activity), then copies its
 * own string and int? properties, so the copy is independent.
 */
namespace OblaDor.Maui.Core.Models
{
    public class Activity : Entity
    {
        public string? activityType { get; set; }
        public string? activityType_id { get; set; }
        public string? marketPlanItem_id { get; set; }
        public int? marketId { get; set; }
        public string? profileId { get; set; }

        public Activity()
        {
        }

        // Copy constructor
        public Activity(Activity activity) : base(activity)
        {
            activityType = activity.activityType;
            activityType_id = activity.activityType_id;
            marketPlanItem_id = activity.marketPlanItem_id;
            marketId = activity.marketId;
            profileId = activity.profileId;
        }
    }
}
