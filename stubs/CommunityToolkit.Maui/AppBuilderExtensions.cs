// Stand-in for CommunityToolkit.Maui (not served here), written from the app's calls: the builder hook.
namespace CommunityToolkit.Maui;

public static class AppBuilderExtensions
{
    /// <summary>Nothing to register here; calling it loads this assembly, so the runtime XAML
    /// inflator finds the toolkit schema (packages.md §2.3).</summary>
    public static MauiAppBuilder UseMauiCommunityToolkit(this MauiAppBuilder builder, Action<object>? options = null)
    {
        options?.Invoke(new object());
        return builder;
    }
}
