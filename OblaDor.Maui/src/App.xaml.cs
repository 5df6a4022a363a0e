using System;

using OblaDor.Maui.Application.Interfaces.Services;
using OblaDor.Maui.Application.Models;
using OblaDor.Maui.Application.Navigation;
using OblaDor.Maui.Views;

using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Hosting;

namespace OblaDor.Maui
{
    public partial class App : Microsoft.Maui.Controls.Application
    {
        private readonly ILogger<App> _logger;
        private readonly IDataSourceManager _dataSourceManager;
        private readonly IServiceProvider _serviceProvider;
        private readonly IAnalyticsService _analyticsService;
        private readonly IAppEnvironment _appEnvironment;
        private IUpgradeRequirementService _upgradeRequirementService;

        public App(
            IServiceProvider serviceProvider,
            IDataSourceManager dataSourceManager,
            ILogger<App> logger,
            IAnalyticsService analyticsService,
            IAppEnvironment appEnvironment)
        {
            _dataSourceManager = dataSourceManager;
            _logger = logger;
            _serviceProvider = serviceProvider;
            _analyticsService = analyticsService;
            _appEnvironment = appEnvironment;

            UserAppTheme = AppTheme.Light;

            ToolbarHandler.Mapper.AppendToMapping("CustomNavigationView", (handler, view) =>
            {
#if __ANDROID__
                handler.PlatformView.ContentInsetStartWithNavigation = 0;
                handler.PlatformView.SetContentInsetsAbsolute(0, 0);
#endif
            });

            serviceProvider.GetRequiredService<IPushNotificationService>().StartListening();

            InitializeComponent();
        }

        protected override Window CreateWindow(IActivationState activationState)
        {
            var appShell = _serviceProvider.GetRequiredService<AppShell>();
            return new Window(appShell);
        }

        /// <summary>
        /// App links (the oblador scheme) go to the app's navigation, which opens or keeps them pending.
        /// </summary>
        protected override async void OnAppLinkRequestReceived(Uri uri)
        {
            base.OnAppLinkRequestReceived(uri);

            try
            {
                await _serviceProvider.GetRequiredService<Interfaces.IAppNavigation>().OpenUriAsync(uri.ToString());
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Could not open the app link {Uri}", uri);
            }
        }

        protected override void OnSleep()
        {
            _logger.LogInformation("Application pausing");

            _dataSourceManager.Pause();

            base.OnSleep();
            _logger.LogInformation("Application paused");
        }

        protected override void OnResume()
        {
            _logger.LogInformation("Application resuming");

            // check for updates
            if (_upgradeRequirementService == null)
            {
                _upgradeRequirementService = _serviceProvider.GetRequiredService<IUpgradeRequirementService>();
            }
            _upgradeRequirementService.CheckRequirement(_appEnvironment.VersionString, _appEnvironment.PlatformString);

            _dataSourceManager.Resume();

            base.OnResume();

            _logger.LogInformation("Application resumed");
        }
    }
}
