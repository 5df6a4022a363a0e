/*
 * Reads a JSON file from the app package and merges its settings into the given configuration
 * builder as one more source.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Maui.Storage;

namespace OblaDor.Maui.Extensions;

public static class ConfigurationBuilderExtensions
{
    public static IConfigurationBuilder AddJsonEmbeddedResource(
        this IConfigurationBuilder configurationBuilder,
        string resourceName)
    {
        using var resourceStreamTask = FileSystem.OpenAppPackageFileAsync(resourceName);

        if (resourceStreamTask is null)
        {
            throw new FileNotFoundException($"Missing embedded resource: '{resourceName}'.");
        }

        // Waits on the open task's result, builds the JSON into a separate configuration, and adds
        // that as a single source; the builder is returned so calls can chain.
        return configurationBuilder
            .AddConfiguration(new ConfigurationBuilder()
                .AddJsonStream(resourceStreamTask.Result)
                .Build());
    }
}
