// Stand-in for CommunityToolkit.Maui (not served here), written from the app's calls: {toolkit:AppThemeResource Key}.
using Microsoft.Maui.Controls.Xaml;

namespace CommunityToolkit.Maui.Extensions;

/// <summary>
/// Binds to the application resource <see cref="Key"/>: an <see cref="AppThemeObject{T}"/> follows the theme, any other
/// value is fixed. A missing "XAppThemeColor" key falls back to the "XLight"/"XDark" resource pair when those exist
/// (the app defines no *AppThemeColor keys), otherwise to null.
/// </summary>
[ContentProperty(nameof(Key))]
[AcceptEmptyServiceProvider]
public class AppThemeResourceExtension : IMarkupExtension<BindingBase>
{
    public string? Key { get; set; }

    public BindingBase ProvideValue(IServiceProvider serviceProvider)
    {
        var resources = Microsoft.Maui.Controls.Application.Current?.Resources;
        if (Key is not null && resources is not null)
        {
            if (resources.TryGetValue(Key, out var value))
            {
                return value is IAppThemeObject themed ? themed.GetBinding() : Fixed(value);
            }

            const string suffix = "AppThemeColor";
            if (Key.EndsWith(suffix, StringComparison.Ordinal))
            {
                var stem = Key[..^suffix.Length];
                resources.TryGetValue(stem + "Light", out var light);
                resources.TryGetValue(stem + "Dark", out var dark);
                if (light is not null || dark is not null)
                    return new AppThemeObject { Light = light, Dark = dark, Default = light ?? dark }.GetBinding();
            }
        }

        return Fixed(null);
    }

    object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);

    static BindingBase Fixed(object? value) =>
        new Binding(nameof(FixedValue.Value), BindingMode.OneTime, source: new FixedValue(value));

    sealed class FixedValue(object? value)
    {
        public object? Value { get; } = value;
    }
}
