// Stand-in for CommunityToolkit.Maui (not served here), written from the app's calls: per-theme values.
using System.ComponentModel;

namespace CommunityToolkit.Maui;

/// <summary>A value per app theme; <see cref="GetBinding"/> gives a binding that follows the theme.</summary>
public class AppThemeObject<T> : IAppThemeObject
{
    public T? Light { get; set; }
    public T? Dark { get; set; }
    public T? Default { get; set; }

    public virtual BindingBase GetBinding() =>
        new Binding(nameof(ThemeValueSource.Value), BindingMode.OneWay, source: new ThemeValueSource(this));

    internal object? ValueFor(AppTheme theme)
    {
        var value = theme == AppTheme.Dark ? Dark : Light;
        return value is null ? Default : value;
    }

    /// <summary>Raises a change of Value when the application's theme changes.</summary>
    internal sealed class ThemeValueSource : INotifyPropertyChanged
    {
        readonly AppThemeObject<T> owner;

        public ThemeValueSource(AppThemeObject<T> owner)
        {
            this.owner = owner;
            if (Microsoft.Maui.Controls.Application.Current is { } app)
                app.RequestedThemeChanged += (_, _) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value)));
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        public object? Value => owner.ValueFor(CurrentTheme());
    }

    internal static AppTheme CurrentTheme()
    {
        try
        {
            return Microsoft.Maui.Controls.Application.Current?.RequestedTheme ?? AppTheme.Light;
        }
        catch (Exception)
        {
            // Plain net10.0 without the Essentials stand-ins has no platform theme to ask.
            return AppTheme.Light;
        }
    }
}

interface IAppThemeObject
{
    BindingBase GetBinding();
}

public class AppThemeObject : AppThemeObject<object>
{
}

public class AppThemeColor : AppThemeObject<Color>
{
}
