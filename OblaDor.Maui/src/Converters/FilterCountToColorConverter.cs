using System.Globalization;

namespace OblaDor.Maui.Converters;

using Application = Microsoft.Maui.Controls.Application;

/// <summary>
/// Background for a filter with the given number of selections: highlighted when at least one is
/// selected. The parameter "IsFilterButton" gives the filter button's colours (with
/// FilterCountToTextColorConverter's white text when filters are set).
/// </summary>
public class FilterCountToColorConverter : IValueConverter
{
    private const string FilterButtonParameter = "IsFilterButton";

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var count = value is int val ? val : 0;
        var isFilterButton = parameter as string == FilterButtonParameter;

        var key = count > 0
            ? isFilterButton ? "UnregisteredForegroundLight" : "SelectedFilterBackgroundColor"
            : "PrimaryBackgroundLight";

        return Application.Current?.Resources.TryGetValue(key, out var color) == true && color is Color c ? c : Colors.White;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
