/*
 * Forwards app diagnostics to Raygun. Breadcrumbs go to the static breadcrumb store, handled
 * exceptions are sent in the background through the client, and the current user is kept in the
 * Raygun user provider. SetUser stores either a named user keyed by User.Id or an anonymous one,
 * both tagged with the device ID from user preferences. GetUser reads the email back from that
 * provider.
 */
using OblaDor.Maui.Application.Logging;
using OblaDor.Maui.Core.Models;
using OblaDor.Maui.Infrastructure.Services;
using Mindscape.Raygun4Net;
using Mindscape.Raygun4Net.Breadcrumbs;
using Raygun4Maui;

namespace OblaDor.Maui.Infrastructure.Logging;

public class RaygunLoggingService : IExternalLogging
{
    private readonly RaygunMauiClient _raygunClient;
    private readonly IRaygunMauiUserProvider _raygunMauiUserProvider;
    private readonly IUserPreferencesService _userPreferencesService;

    public RaygunLoggingService(
        IRaygunMauiUserProvider raygunMauiUserProvider,
        RaygunMauiClient raygunClient,
        IUserPreferencesService userPreferences)
    {
        _raygunClient = raygunClient;
        _raygunMauiUserProvider = raygunMauiUserProvider;
        _userPreferencesService = userPreferences;
    }

    public void RecordBreadcrumb(string crumb)
    {
        // The crumb text fills both Message and MethodName.
        var breadcrum = new RaygunBreadcrumb() { Message = crumb, MethodName = crumb };
        RaygunBreadcrumbs.Record(breadcrum);
    }

    public void RecordHandledException(Exception ex)
    {
        _raygunClient.SendInBackground(ex);
    }

    public string GetUser()
    {
        var currentUser = _raygunMauiUserProvider.GetUser();
        // Returns "anonymous" when the provider has no user or that user's Email is null.
        return currentUser?.Email ?? "anonymous";
    }

    public void SetUser(User? user)
    {
        if (user is not null)
        {
            var nativeUser = new RaygunIdentifierMessage(user.Id)
            {
                IsAnonymous = false,
                Email = user.Email,
                FirstName = user.FirstName,
                FullName = user.FullName,
                UUID = _userPreferencesService.DeviceId,
                Identifier = user.Id
            };
            _raygunMauiUserProvider.SetUser(nativeUser);
        }
        else
        {
            // A null user becomes an identifier of "anonymous" with IsAnonymous set, and it still
            // carries the device ID.
            var nativeUser = new RaygunIdentifierMessage("anonymous")
            {
                IsAnonymous = true,
                UUID = _userPreferencesService.DeviceId
            };
            _raygunMauiUserProvider.SetUser(nativeUser);
        }
    }
}
