/*
 * Maps a string to one of two int heights. Null, empty and whitespace strings give NullHeight,
 * which defaults to 1. Any value that is not a string also gives NullHeight, because the "as" cast
 * turns it into null. Any other string gives ValidHeight, which defaults to 200.
 */
using System.Globalization;

namespace OblaDor.Maui.Converters;

public class StringToHeightConverter : IValueConverter
{
    public int ValidHeight { get; set; } = 200;
    public int NullHeight { get; set; } = 1;

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var stringValue = value as string;
        return string.IsNullOrWhiteSpace(stringValue) ? NullHeight : ValidHeight; // Return NullHeight if string is null, empty, or just whitespace
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
