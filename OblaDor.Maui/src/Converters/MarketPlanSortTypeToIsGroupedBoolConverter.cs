using System.Globalization;
using OblaDor.Maui.Application.Common;

namespace OblaDor.Maui.Converters;

/// <summary>
/// True for the two building-and-floor sorts, whose lists are grouped (MarketPlanService gives groups only for them).
/// </summary>
public class MarketPlanSortTypeToIsGroupedBoolConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value is MarketPlanSortType.BuildingAscendingFloorAscending or MarketPlanSortType.BuildingDescendingFloorDescending;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
