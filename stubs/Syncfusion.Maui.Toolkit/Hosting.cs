// Stand-in for Syncfusion.Maui.Toolkit (not served here), written from the app's calls: the builder hook.
namespace Syncfusion.Maui.Toolkit.Hosting;

public static class AppHostBuilderExtensions
{
    /// <summary>The controls here need no handlers of their own; calling this loads the assembly, so the runtime
    /// XAML inflator finds the Syncfusion schema (packages.md §2.3).</summary>
    public static MauiAppBuilder ConfigureSyncfusionToolkit(this MauiAppBuilder builder) => builder;
}
