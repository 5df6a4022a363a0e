using System.Net.Http.Json;
using MauiPlatform;
using Microsoft.Extensions.DependencyInjection;
using OblaDor.Maui.Application.Interfaces.Services;
using OblaDor.Maui.ViewModels;
using OblaDor.Maui.Views;
using OblaDor.Maui.Tests.Data;

namespace OblaDor.Maui.Tests.App;

public class UpgradeAndDeveloperToolsTests(StandInServerFixture server) : AppTest(server)
{
    /// <summary>Sets the server's upgrade.minVersion, waits until it has replicated, signs in, and puts the seed value back.</summary>
    private async Task SignInWithMinimumVersionAsync(string minVersion)
    {
        using var http = new HttpClient { BaseAddress = new Uri(server.BaseUrl) };
        http.DefaultRequestHeaders.Authorization = new("Basic", Convert.ToBase64String("sync:sync"u8.ToArray()));
        Task Put(string value) => http.PutAsJsonAsync("/oblador.global.configurationItems/upgrade.minVersion", new { value });
        await Put(minVersion);
        try
        {
            var configuration = Services.GetRequiredService<IConfigurationService>();
            await UntilAsync(() => configuration.GetConfigurationValue("upgrade.minVersion") == minVersion);
            await PageAsync<LandingPage>();
            await SignInAsync();
        }
        finally
        {
            await Put("0.0.1");
        }
    }

    [Fact]
    public async Task A_minimum_version_above_the_apps_shows_the_upgrade_page_that_opens_the_platforms_store()
    {
        await SignInWithMinimumVersionAsync("2.0.0");

        var upgrade = (UpgradeViewModel)(await PageAsync<UpgradePage>()).BindingContext;
        Assert.Equal("2.0.0", upgrade.RequiredVersion);
        await OnLoop(() => upgrade.UpdateNowCommand.ExecuteAsync(null));
        Assert.Equal("https://play.example/store/apps/details?id=app.oblador", Assert.Single(Recorded.Launched).ToString());
    }

    [Fact]
    public async Task A_minimum_version_equal_to_the_apps_lets_the_user_through()
    {
        await SignInWithMinimumVersionAsync("1.0.0");

        await PageAsync<AllMarketsPage>();
        Assert.IsNotType<UpgradePage>(await OnLoop(() => Shell.Current.CurrentPage));
    }

    [Fact]
    public async Task The_developer_tools_list_the_seed_configuration_items()
    {
        var landing = await PageAsync<LandingPage>();
        await OnLoop(() => { ((LandingPageModel)landing.BindingContext).ShowDeveloperToolsCommand.Execute(null); return true; });
        var tools = await PageAsync<DeveloperToolsPage>();
        await OnLoop(() => { ((DeveloperToolsPageModel)tools.BindingContext).ShowConfigurationItemsCommand.Execute(null); return true; });
        var items = (ConfigurationItemsPageModel)(await PageAsync<ConfigurationItemsPage>()).BindingContext;

        var ids = await UntilAsync(() => items.ConfigurationItems is { Count: 7 } list ? list.Select(i => i.Id).ToList() : null);
        Assert.Contains("upgrade.minVersion", ids);
        Assert.Contains("product_sku_scanning::enabled_profile_ids", ids);
    }

    [Fact]
    public async Task The_crash_test_reaches_the_crash_reporter()
    {
        var landing = await PageAsync<LandingPage>();
        await OnLoop(() => { ((LandingPageModel)landing.BindingContext).ShowDeveloperToolsCommand.Execute(null); return true; });
        var tools = (DeveloperToolsPageModel)(await PageAsync<DeveloperToolsPage>()).BindingContext;

        // A touch: the command runs as its own event on the UI loop, where the exception it throws is unhandled.
        MauiPlatformHost.Loop.Dispatch(() => tools.CrashApplicationCommand.Execute(null));

        var reporter = Services.GetRequiredService<Raygun4Maui.RaygunMauiClient>();
        await UntilAsync(() => reporter.Reports.Any(r => r.Exception is OblaDor.Maui.Exceptions.CrashReportingTestException));
        Recorded.LoopExceptions.RemoveAll(e => e is OblaDor.Maui.Exceptions.CrashReportingTestException);
    }
}
