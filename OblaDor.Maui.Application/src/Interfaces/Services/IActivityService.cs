/*
 * Records an activity for a profile, market and plan item, with an optional type id, and checks
 * whether an item has any activity.
 */
using OblaDor.Maui.Core.Models;

namespace OblaDor.Maui.Application.Interfaces.Services;

public interface IActivityService
{
    void CreateActivity(string profileId, int marketId, string marketPlanItemId, ActivityType activityType, string? activityTypeId = null);
    bool HasActivities(string marketPlanItemId);
}
