/*
 * Picks one of two button appearance values from a bool binding: the converter parameter chooses
 * whether a background colour, border colour, label colour or label text comes back.
 */
using System.Globalization;
using XColor = Microsoft.Maui.Graphics.Color;
using Colors = Microsoft.Maui.Graphics.Colors;

namespace OblaDor.Maui.Converters;

public class AddNoteButtonMultiConverter : IMultiValueConverter
{
    public object Convert(
        object[] values,
        Type targetType,
        object parameter,
        CultureInfo culture)
    {
        // Expects at least nine bindings in a fixed order: the flag, then show and hide pairs for
        // background, border, label colour and text. A flag that is not a bool counts as false.
        // Missing colours fall back to white, except the hidden label colour, which falls back to
        // black.
        var isShowing = values[0] is bool valBool && valBool;
        var showBackgroundColor = values[1] as XColor ?? Colors.White;
        var hideBackgroundColor = values[2] as XColor ?? Colors.White;
        var showBorderColor = values[3] as XColor ?? Colors.White;
        var hideBorderColor = values[4] as XColor ?? Colors.White;
        var showLabelColor = values[5] as XColor ?? Colors.White;
        var hideLabelColor = values[6] as XColor ?? Colors.Black;
        var showLabelText = values[7]?.ToString() ?? "";
        var hideLabelText = values[8]?.ToString() ?? "";

        // Only these four exact strings match, and any other parameter yields null. For example,
        // "Border" with the flag true returns the show border colour.
        return parameter switch
        {
            "Background" => isShowing ? showBackgroundColor : hideBackgroundColor,
            "Border" => isShowing ? showBorderColor : hideBorderColor,
            "TextColor" => isShowing ? showLabelColor : hideLabelColor,
            "Text" => isShowing ? showLabelText : hideLabelText,
            _ => null,
        };
    }

    public object[] ConvertBack(
        object value,
        Type[] targetTypes,
        object parameter,
        CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
