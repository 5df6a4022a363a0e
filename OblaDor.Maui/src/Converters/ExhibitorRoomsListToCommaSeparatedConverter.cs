/*
 * Joins the roomId of every Showroom in an array with commas and no spaces. It returns an empty
 * string when the value is null, not a Showroom array, or empty.
 */
using System.Globalization;
using OblaDor.Maui.Core.Models;

namespace OblaDor.Maui.Converters;

public class ExhibitorRoomsListToCommaSeparatedConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var showrooms = value as Showroom[];
        if (showrooms == null || showrooms.Length == 0)
        {
            return "";
        }

        return string.Join(",", showrooms.Select(x => x.roomId));
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
