/*
 * Checks two things about the app while it runs. Continuous replication stops when the app sleeps
 * and restarts when it resumes. A single navigation yields exactly one analytics event.
 */
using System.Net.Http.Json;
using MauiPlatform;
using Microsoft.Extensions.DependencyInjection;
using OblaDor.Maui.Application.Interfaces.Services;
using OblaDor.Maui.Views;
using OblaDor.Maui.Tests.Data;

namespace OblaDor.Maui.Tests.App;

public class BackgroundTests(StandInServerFixture server) : AppTest(server)
{
    /// <summary>
    /// Each client points at the test server with a fixed Authorization header; the caller disposes
    /// it.
    /// </summary>
    private HttpClient Server(string scheme, string parameter) =>
        new() { BaseAddress = new Uri(server.BaseUrl), DefaultRequestHeaders = { Authorization = new(scheme, parameter) } };

    [Fact]
    public async Task Sleep_stops_the_continuous_replication_and_resume_starts_it_again()
    {
        var configuration = Services.GetRequiredService<IConfigurationService>();
        await PageAsync<LandingPage>();
        var seed = await UntilAsync(() => configuration.GetConfigurationValue("upgrade.message"));
        using var http = Server("Basic", Convert.ToBase64String("sync:sync"u8.ToArray()));
        try
        {
            await MauiPlatformHost.SleepAsync();
            // A value written on the server while asleep must not arrive locally within 1.5 s.
            // After ResumeAsync it must arrive.
            await http.PutAsJsonAsync("/oblador.global.configurationItems/upgrade.message", new { value = "while asleep" });
            await Task.Delay(1500);
            Assert.Equal(seed, await OnLoop(() => configuration.GetConfigurationValue("upgrade.message")));

            await MauiPlatformHost.ResumeAsync();
            await UntilAsync(() => configuration.GetConfigurationValue("upgrade.message") == "while asleep");
        }
        finally
        {
            // The seed value is put back even on failure, since other tests read it from the same
            // server.
            await http.PutAsJsonAsync("/oblador.global.configurationItems/upgrade.message", new { value = seed });
        }
    }

    [Fact]
    public async Task A_navigation_is_tracked_once()
    {
        await EnterMarket101Async();
        await Task.Delay(500);

        // Instances[^1] is the analytics instance created last, which belongs to this test's app.
        var tracked = Segment.Analytics.Analytics.Instances[^1].Calls
            .Where(c => c is { Kind: "Track", Name: "Navigated" } && c.Properties!["Uri"]!.ToString()!.StartsWith("//market/home"));
        Assert.Single(tracked);
    }
}
