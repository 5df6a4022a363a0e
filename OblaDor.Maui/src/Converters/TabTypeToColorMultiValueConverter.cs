/*
 * Colors a tab by comparing its own TabType, the first value, with the selected TabType, the
 * second value. A match returns SelectedColor, and everything else returns UnselectedColor.
 */
using System.Globalization;
using OblaDor.Maui.Application.Enums;

namespace OblaDor.Maui.Converters;

public class TabTypeToColorMultiValueConverter : IMultiValueConverter
{
    /// <summary>
    /// Neither color has a default, so both stay null unless they are set, for example in XAML.
    /// </summary>
    public Color SelectedColor { get; set; }
    public Color UnselectedColor { get; set; }

    public object Convert(
        object[] values,
        Type targetType,
        object parameter,
        System.Globalization.CultureInfo culture
    )
    {
        // Input that does not have exactly two values, or where either value is not a TabType
        // (such as an unresolved binding), returns the unselected color instead of throwing.
        if (
            values == null
            || values.Length != 2
            || values[0] is not TabType groupTabType
            || values[1] is not TabType selectedTabType
        )
        {
            return UnselectedColor;
        }

        return groupTabType == selectedTabType ? SelectedColor : UnselectedColor;
    }

    public object[] ConvertBack(
        object value,
        Type[] targetTypes,
        object parameter,
        CultureInfo culture
    )
    {
        throw new NotSupportedException();
    }
}
