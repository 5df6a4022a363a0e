/*
 * Chooses a text color from a filter count and a parameter. A positive count gives the highlight
 * resource, or white when the parameter is "IsFilterButton". Anything else gives black.
 */
using System.Globalization;

namespace OblaDor.Maui.Converters;

using Application = Microsoft.Maui.Controls.Application;

public class FilterCountToTextColorConverter : IValueConverter
{
    private const string FilterButtonParameter = "IsFilterButton";

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // A value that is not an int counts as zero, so it falls through to black.
        var count = value is int val ? val : 0;
        var isFilterButton = parameter as string;

        // Negative counts fail both positive checks and also end up black.
        if (count > 0 && isFilterButton != FilterButtonParameter)
        {
            // Highlight text color when at least one filter is selected
            return Application.Current.Resources["UnregisteredForegroundLight"] as Color;
        }
        else if (count > 0 && isFilterButton == FilterButtonParameter)
        {
            return Colors.White;
        }
        else
        {
            // Black text color when no filters are selected
            return Colors.Black;
        }
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
