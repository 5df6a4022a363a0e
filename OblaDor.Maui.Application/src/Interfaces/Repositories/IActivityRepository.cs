/*
 * Saves activities and finds one by profile, market and plan item, narrowed by ActivityType only
 * when one is given. The lookup may return null.
 */
using OblaDor.Maui.Core.Models;

namespace OblaDor.Maui.Application.Interfaces.Repositories;

public interface IActivityRepository
{
    Activity Save(Activity activity);
    Activity? GetActivity(string profileId, int marketId, string marketPlanItemId, ActivityType? activityType = null);
    bool HasActivities(string marketPlanItemId);
}
