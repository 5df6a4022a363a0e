/*
 * Unit tests of UpgradeRequirementService. Each service is built over a dictionary-backed
 * configuration, a fixed version and platform environment, and a real MediatR mediator. The tests
 * check whether an upgrade is required, which store URL is chosen for the platform, the message,
 * and the UpgradeRequiredNotification that the mediator delivers to the handler defined here.
 */
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using OblaDor.Maui.Application.Interfaces.Data;
using OblaDor.Maui.Application.Interfaces.Services;
using OblaDor.Maui.Application.Notifications;
using OblaDor.Maui.Application.Services;

namespace OblaDor.Maui.Tests.Application;

public class UpgradeRequirementServiceTests
{
    /// <summary>
    /// Returns null for any id missing from the dictionary, through GetValueOrDefault, and lists no
    /// items.
    /// </summary>
    private sealed class Configuration(Dictionary<string, string> values) : IConfigurationService
    {
        public IEnumerable<IConfigurationItemDataModel> GetConfigurationItems() => [];
        public string? GetConfigurationValue(string id) => values.GetValueOrDefault(id);
    }

    private sealed class Environment(string version, string platform) : IAppEnvironment
    {
        public string VersionString => version;
        public string PlatformString => platform;
    }

    /// <summary>
    /// The mediator finds this handler by scanning this assembly. Its static list is shared across
    /// tests and never cleared, so assertions look for a matching entry and not for a count. The
    /// list is locked on both write and read.
    /// </summary>
    public sealed class Published : INotificationHandler<UpgradeRequiredNotification>
    {
        public static readonly List<UpgradeRequiredNotification> Notifications = [];

        public Task Handle(UpgradeRequiredNotification notification, CancellationToken cancellationToken)
        {
            lock (Notifications) Notifications.Add(notification);
            return Task.CompletedTask;
        }
    }

    private static UpgradeRequirementService Create(string minVersion, string version = "1.2.0", string platform = "Android")
    {
        // Each call builds its own provider, but every provider delivers to the same static list
        // in Published.
        var mediator = new ServiceCollection()
            .AddMediatR(c => c.RegisterServicesFromAssemblyContaining<Published>())
            .BuildServiceProvider()
            .GetRequiredService<IMediator>();
        var configuration = new Configuration(new()
        {
            ["upgrade.minVersion"] = minVersion,
            ["upgrade.storeUrl.android"] = "https://store.example/android",
            ["upgrade.storeUrl.ios"] = "https://store.example/ios",
            ["upgrade.message"] = "Please update",
        });
        return new UpgradeRequirementService(configuration, null!, new Environment(version, platform), mediator);
    }

    [Fact]
    public void A_higher_minimum_version_requires_the_upgrade_with_the_platforms_store_url_and_publishes_it()
    {
        // 1.10.0 against 1.2.0 tests numeric comparison: the minor part 10 exceeds 2, so the
        // upgrade is required, although the string 1.10.0 sorts before 1.2.0.
        var result = Create("1.10.0").CheckRequirement("1.2.0", "Android");

        Assert.True(result.Required);
        Assert.Equal("https://store.example/android", result.StoreUrl);
        Assert.Equal("Please update", result.Message);
        lock (Published.Notifications)
            Assert.Contains(Published.Notifications, n => n.MinVersion == "1.10.0" && n.StoreUrl == result.StoreUrl);
    }

    [Fact]
    public void Any_platform_other_than_Android_gets_the_ios_store_url()
    {
        // iOS is not Android, so the ios store URL is chosen; the minimum 2.0 against 1.9.9
        // requires the upgrade.
        var result = Create("2.0").ReCheckRequirement("1.9.9", "iOS");

        Assert.True(result.Required);
        Assert.Equal("https://store.example/ios", result.StoreUrl);
    }

    [Theory]
    [InlineData("1.2.0", "1.2.0")]
    [InlineData("not-a-version", "1.0.0")]
    public void An_equal_or_malformed_minimum_version_requires_nothing(string minVersion, string current)
    {
        var result = Create(minVersion).ReCheckRequirement(current, "Android");

        Assert.False(result.Required);
        Assert.Null(result.StoreUrl);
    }
}
