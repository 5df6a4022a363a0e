/*
 * Picks a color for filter UI from a bool. When the bool is true, it returns the highlight
 * resource. Otherwise it returns a neutral resource, or a different one when the parameter is
 * "IsFilterButton". AppThemeColor is unwrapped to its Light variant, and Gray is the last
 * fallback.
 */
using System.Globalization;
using CommunityToolkit.Maui;

namespace OblaDor.Maui.Converters;

using Application = Microsoft.Maui.Controls.Application;

public class AnyFilterSelectedToColorConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // The highlight resource is returned as stored, without unwrapping it.
        if (value is bool anyFilterSelected && anyFilterSelected)
            return Application.Current.Resources["UnregisteredForegroundLight"];

        var color = Application.Current.Resources["TertiaryForegroundLight"];
        if (parameter as string == "IsFilterButton")
            color = Application.Current.Resources["PrimaryBackgroundLight"];

        if (color is Color c)
            return c;

        // The Light variant is used whatever the current theme is.
        if (color is AppThemeColor a)
            return a.Light;

        return Colors.Gray;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
