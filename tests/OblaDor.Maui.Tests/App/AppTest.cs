using MauiPlatform;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using OblaDor.Maui.Application.Notifications;
using OblaDor.Maui.Core.Models;
using OblaDor.Maui.Services;
using OblaDor.Maui.ViewModels;
using OblaDor.Maui.Views;
using System.Reflection;
using OblaDor.Maui.Tests.Data;

namespace OblaDor.Maui.Tests.App;

/// <summary>
/// Starts the app for each test as examples/Host does (a fresh install: new databases), with its settings pointed at
/// the stand-in server, and stops it afterwards. Work on pages and view models runs on the UI loop.
/// </summary>
[Collection(StandInServerCollection.Name)]
public abstract class AppTest(StandInServerFixture server) : IAsyncLifetime
{
    protected static readonly User TestUser = new("test-user-1", "Test", "User", "test@example.com", "");

    private readonly string _directory = Directory.CreateTempSubdirectory("oblador-app-").FullName;

    protected IServiceProvider Services => MauiPlatformHost.MauiApp!.Services;

    public async Task InitializeAsync()
    {
        MauiPlatformHost.Install();
        Recorded.Clear();
        OneSignalSDK.DotNet.OneSignal.Reset();
        Environment.SetEnvironmentVariable("CBL_STUB_DIR", Directory.CreateDirectory(Path.Combine(_directory, "couchbase")).FullName);
        var settings = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "appsettings.json"));
        File.WriteAllText(Path.Combine(_directory, "appsettings.json"), settings.Replace("127.0.0.1:4984", new Uri(server.BaseUrl).Authority));
        MauiPlatformHost.FileSystem.PackageDirectory = _directory;
        ForgetPageRegistrations();
        await MauiPlatformHost.StartAsync(MauiProgram.CreateMauiApp);
    }

    public async Task DisposeAsync()
    {
        // A drawer slides open for 650 ms once loaded (Drawer.Open); on a phone that ends with the process, here it
        // would run on after the app stops and throw into the next test. So a test ends with its drawer open.
        await UntilAsync(() => Shell.Current?.CurrentPage is not { } page
            || page.GetType().BaseType?.GetField("drawerContent", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(page) is not Border panel
            || panel is { TranslationY: 0, HeightRequest: > 0 });
        await MauiPlatformHost.StopAsync();
        Directory.Delete(_directory, true);
        Assert.Empty(Recorded.LoopExceptions);
    }

    /// <summary>
    /// NavigationRouteManager keeps the page registrations in static tables, filled once per process (a second
    /// registration throws); each test's app starts as in a new process.
    /// </summary>
    private static void ForgetPageRegistrations()
    {
        foreach (var name in (string[])["ViewModelToViewMappings", "ViewTypeToRouteMappings", "ShellNavigationRoutes"])
        {
            var table = typeof(NavigationRouteManager).GetField(name, BindingFlags.NonPublic | BindingFlags.Static)!.GetValue(null);
            (table as System.Collections.IList)?.Clear();
            (table as System.Collections.IDictionary)?.Clear();
        }
    }

    protected static Task<T> OnLoop<T>(Func<T> work) => MauiPlatformHost.Invoke(work);

    protected static Task OnLoop(Func<Task> work) => MauiPlatformHost.InvokeAsync(work);

    /// <summary>Stands in for the sign-in service, as the host's signin command does.</summary>
    protected Task SignInAsync(User? user = null) =>
        OnLoop(() => Services.GetRequiredService<IMediator>().Publish(new UserChangedNotification(user ?? TestUser, "stand-in-id-token")));

    /// <summary>Signs in and enters market 101 from the market list; returns its Home tab once it has loaded.</summary>
    protected async Task<MarketHomeTabViewModel> EnterMarket101Async()
    {
        await SignInAsync();
        var markets = await PageAsync<AllMarketsPage>();
        var card = await UntilAsync(() => ((AllMarketsPageModel)markets.BindingContext).MarketCards?.FirstOrDefault(c => c.MarketId == 101));
        await OnLoop(() => { ((AllMarketsPageModel)markets.BindingContext).GoToMarketCommand.Execute(card); return true; });
        var home = (MarketHomeTabViewModel)(await PageAsync<MarketHomeTabPage>()).BindingContext;
        await UntilAsync(() => home is { IsBusy: false, MarketContentBlocks.Count: > 0 });
        return home;
    }

    /// <summary>Waits until the shell shows a page of that type, and returns it.</summary>
    protected static Task<TPage> PageAsync<TPage>() where TPage : Page =>
        UntilAsync(() => Shell.Current?.CurrentPage as TPage);

    /// <summary>Polls on the UI loop until the value is there (not null, or true), for at most 20 seconds.</summary>
    protected static async Task<T> UntilAsync<T>(Func<T?> value)
    {
        for (var waited = 0; ; waited += 50)
        {
            var current = await OnLoop(value);
            if (current is not null && current is not false)
            {
                return current;
            }
            Assert.True(waited < 20_000, $"Timed out waiting for a {typeof(T).Name}.");
            await Task.Delay(50);
        }
    }
}
