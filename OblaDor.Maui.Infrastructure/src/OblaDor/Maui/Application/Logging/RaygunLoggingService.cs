/*
 * Forwards app logging to Raygun: breadcrumbs go to the static breadcrumb store, handled
 * exceptions go to the shared MAUI client, and the user goes to the injected provider. SetUser
 * accepts null and then reports an anonymous user.
 */
using OblaDor.Maui.Core.Models;
using Mindscape.Raygun4Net;
using Mindscape.Raygun4Net.Breadcrumbs;
using Raygun4Maui;
namespace OblaDor.Maui.Application.Logging
{
    public class RaygunLoggingService : IExternalLogging
    {
        private RaygunMauiClient raygunClient;
        private IRaygunMauiUserProvider raygunMauiUserProvider;

        public RaygunLoggingService(IRaygunMauiUserProvider raygunMauiUserProvider)
        {
            // Current is read once here, so a client assigned to it later is not used by this
            // service.
            raygunClient = RaygunMauiClient.Current;
            this.raygunMauiUserProvider = raygunMauiUserProvider;
        }


        public void RecordBreadcrumb(string crumb)
        {
            // The same text fills both Message and MethodName.
            RaygunBreadcrumbs.Record(new RaygunBreadcrumb
            {
                Message = crumb,
                MethodName = crumb
            });
        }

        public void RecordHandledException(Exception ex)
        {
            raygunClient.SendInBackground(ex);
        }

        public void SetUser(User user)
        {
            if (user != null)
            {
                var identifier = new RaygunIdentifierMessage(user.Id)
                {
                    IsAnonymous = false,
                    Email = user.Email,
                    FirstName = user.FirstName,
                    FullName = user.FullName
                };
                raygunMauiUserProvider.SetUser(identifier);
            }
            else
            {
                // A null user replaces any earlier identity with a fixed anonymous one instead of
                // leaving the old one in place.
                var identifier = new RaygunIdentifierMessage("anonymous")
                {
                    IsAnonymous = true
                };
                raygunMauiUserProvider.SetUser(identifier);
            }
        }
    }
}
