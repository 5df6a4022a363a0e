using System.Globalization;

namespace OblaDor.Maui.Converters;

/// <summary>
/// Converts a bool (has items) to a height: TrueValue when true, FalseValue otherwise.
/// </summary>
public class HasItemsToHeightConverter : IValueConverter
{
    public double TrueValue { get; set; }
    public double FalseValue { get; set; }

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value is true ? TrueValue : FalseValue;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
