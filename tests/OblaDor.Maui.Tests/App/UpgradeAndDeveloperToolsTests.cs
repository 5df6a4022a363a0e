/*
 * End-to-end tests of the forced-upgrade flow and of the developer tools, run against the test
 * server. A server configuration item is changed over HTTP. Each test then waits until the app's
 * configuration service holds the replicated value, and only then signs in, so the upgrade check
 * sees the new minimum. Tests that change a server item put the seed value back in a finally
 * block, so later tests see the seeded configuration again.
 */
using System.Net.Http.Json;
using MauiPlatform;
using Microsoft.Extensions.DependencyInjection;
using OblaDor.Maui.Application.Interfaces.Services;
using OblaDor.Maui.ViewModels;
using OblaDor.Maui.Views;
using OblaDor.Maui.Tests.Data;
using Syncfusion.Maui.Toolkit.PullToRefresh;

namespace OblaDor.Maui.Tests.App;

public class UpgradeAndDeveloperToolsTests(StandInServerFixture server) : AppTest(server)
{
    /// <summary>Sets a configuration item's value on the stand-in server.</summary>
    private async Task PutConfigurationItemAsync(string id, string value)
    {
        // Each call uses its own client with fixed basic credentials and PUTs a JSON body shaped
        // as {"value": ...} to the item's document path.
        using var http = new HttpClient { BaseAddress = new Uri(server.BaseUrl) };
        http.DefaultRequestHeaders.Authorization = new("Basic", Convert.ToBase64String("sync:sync"u8.ToArray()));
        await http.PutAsJsonAsync($"/oblador.global.configurationItems/{id}", new { value });
    }

    /// <summary>Sets the server's upgrade.minVersion, waits until it has replicated, signs in, runs <paramref name="then"/>, and puts the seed value back.</summary>
    private async Task SignInWithMinimumVersionAsync(string minVersion, Func<Task>? then = null)
    {
        // Every change in this helper goes to the same item, upgrade.minVersion.
        Task Put(string value) => PutConfigurationItemAsync("upgrade.minVersion", value);
        await Put(minVersion);
        try
        {
            var configuration = Services.GetRequiredService<IConfigurationService>();
            // Sign-in waits for replication to deliver the new minimum to the local configuration,
            // so the version check at sign-in reads it and not the old value.
            await UntilAsync(() => configuration.GetConfigurationValue("upgrade.minVersion") == minVersion);
            await PageAsync<LandingPage>();
            await SignInAsync();
            // The then callback is optional; when it is null, the await finishes at once, and the
            // finally runs straight after sign-in.
            await (then?.Invoke() ?? Task.CompletedTask);
        }
        finally
        {
            // The seed minimum 0.0.1 is below the app's 1.0.0, so restoring it lets later sign-ins
            // through even if the body threw.
            await Put("0.0.1");
        }
    }

    [Fact]
    public async Task A_minimum_version_above_the_apps_shows_the_upgrade_page_that_opens_the_platforms_store()
    {
        // 2.0.0 is above the app's 1.0.0, so sign-in must route to the upgrade page.
        await SignInWithMinimumVersionAsync("2.0.0");

        var upgrade = (UpgradeViewModel)(await PageAsync<UpgradePage>()).BindingContext;
        Assert.Equal("2.0.0", upgrade.RequiredVersion);
        // The command runs on the UI loop. Assert.Single then requires exactly one recorded
        // launch, and that launch must be the platform's store link.
        await OnLoop(() => upgrade.UpdateNowCommand.ExecuteAsync(null));
        Assert.Equal("https://play.example/store/apps/details?id=app.oblador", Assert.Single(Recorded.Launched).ToString());
    }

    [Fact]
    public async Task A_required_upgrade_found_again_on_each_resume_keeps_one_upgrade_page()
    {
        await SignInWithMinimumVersionAsync("2.0.0", async () =>
        {
            await PageAsync<UpgradePage>();
            // Each sleep and resume cycle finds the requirement again. The test expects these
            // repeated checks to leave a single upgrade page, not one per resume.
            for (var i = 0; i < 2; i++)
            {
                await MauiPlatformHost.SleepAsync();
                await MauiPlatformHost.ResumeAsync();
            }
            await MauiPlatformHost.IdleAsync();
        });

        // The route //landing/upgrade is one upgrade page over the landing page; a second pushed
        // page would lengthen this path.
        Assert.Equal("//landing/upgrade", await OnLoop(() => Shell.Current.CurrentState.Location.OriginalString));
    }

    [Fact]
    public async Task A_minimum_version_equal_to_the_apps_lets_the_user_through()
    {
        // An equal version is not a requirement, so sign-in goes on to the markets page.
        await SignInWithMinimumVersionAsync("1.0.0");

        await PageAsync<AllMarketsPage>();
        Assert.IsNotType<UpgradePage>(await OnLoop(() => Shell.Current.CurrentPage));
    }

    [Fact]
    public async Task The_developer_tools_list_the_seed_configuration_items_and_refresh_them_with_a_one_shot()
    {
        var landing = await PageAsync<LandingPage>();
        // Commands run through OnLoop so that the navigation happens on the UI loop; the returned
        // true only gives the helper a value.
        await OnLoop(() => { ((LandingPageModel)landing.BindingContext).ShowDeveloperToolsCommand.Execute(null); return true; });
        var tools = await PageAsync<DeveloperToolsPage>();
        await OnLoop(() => { ((DeveloperToolsPageModel)tools.BindingContext).ShowConfigurationItemsCommand.Execute(null); return true; });
        var page = await PageAsync<ConfigurationItemsPage>();
        var items = (ConfigurationItemsPageModel)page.BindingContext;

        // Seven is the count of seeded configuration items, and the lambda yields null until the
        // list reaches it.
        var ids = await UntilAsync(() => items.ConfigurationItems is { Count: 7 } list ? list.Select(i => i.Id).ToList() : null);
        Assert.Contains("upgrade.minVersion", ids);
        Assert.Contains("product_sku_scanning::enabled_profile_ids", ids);

        // The seeded message is kept so the finally can restore it after the test overwrites it
        // twice.
        var seed = items.ConfigurationItems!.Single(i => i.Id == "upgrade.message").Value;
        try
        {
            await PutConfigurationItemAsync("upgrade.message", "refreshed");
            // A pull sets the view's IsRefreshing, which runs RefreshCommand.
            await OnLoop(() => { ((SfPullToRefresh)page.Content).StartRefreshing(); return true; });
            // The wait ends only when the pull is no longer refreshing and the one-shot status
            // reports completion.
            await UntilAsync(() => items is { IsRefreshing: false, OneShotSyncStatus.IsCompleted: true } ? items : null);
            Assert.Contains(items.ConfigurationItems!, i => i is { Id: "upgrade.message", Value: "refreshed" });

            // The continuous replication runs again after the one-shot.
            await PutConfigurationItemAsync("upgrade.message", "replicated");
            // A value written after the one-shot must still arrive. That shows the continuous
            // replication was started again and not left stopped.
            await UntilAsync(() => items.ConfigurationItems!.FirstOrDefault(i => i is { Id: "upgrade.message", Value: "replicated" }));
        }
        finally
        {
            await PutConfigurationItemAsync("upgrade.message", seed);
        }
    }

    [Fact]
    public async Task The_crash_test_reaches_the_crash_reporter()
    {
        var landing = await PageAsync<LandingPage>();
        await OnLoop(() => { ((LandingPageModel)landing.BindingContext).ShowDeveloperToolsCommand.Execute(null); return true; });
        var tools = (DeveloperToolsPageModel)(await PageAsync<DeveloperToolsPage>()).BindingContext;

        // A touch: the command runs as its own event on the UI loop, where the exception it throws is unhandled.
        MauiPlatformHost.Loop.Dispatch(() => tools.CrashApplicationCommand.Execute(null));

        // The crash reporter client's Reports are polled for the test exception type.
        var reporter = Services.GetRequiredService<Raygun4Maui.RaygunMauiClient>();
        await UntilAsync(() => reporter.Reports.Any(r => r.Exception is OblaDor.Maui.Exceptions.CrashReportingTestException));
        // The exception was raised on purpose, so it is removed from the loop's recorded
        // exceptions and does not remain among them.
        Recorded.LoopExceptions.RemoveAll(e => e is OblaDor.Maui.Exceptions.CrashReportingTestException);
    }
}
