/*
 * Returns the roomId of the first Showroom in an array. Null, non-array and empty values all
 * return the literal text "no showrooms".
 */
using System.Globalization;
using OblaDor.Maui.Core.Models;

namespace OblaDor.Maui.Converters;

public class ShowroomsToRoomIdConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var showrooms = value as Showroom[];
        if (showrooms != null && showrooms.Length > 0)
        {
            // Only the first entry is used, and any later showrooms are ignored.
            return showrooms[0].roomId;
        }
        return "no showrooms";
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
