using System.Globalization;

namespace OblaDor.Maui.Converters;

/// <summary>
/// Converts a string value to a boolean value based on whether it is null or empty.
/// </summary>
/// <remarks>
/// This converter can be used to invert the result by setting the <see cref="Invert"/> property to <c>true</c>.
/// </remarks>
public class NullOrEmptyToBooleanConverter : IValueConverter
{
    /// <summary>
    /// Gets or sets a value indicating whether the result of the conversion should be inverted.
    /// </summary>
    public bool Invert { get; set; } = false;

    /// <summary>
    /// Converts a string value to a boolean value based on whether it is null or empty.
    /// </summary>
    /// <param name="value">The string value to convert.</param>
    /// <param name="targetType">The target type of the conversion.</param>
    /// <param name="parameter">An optional parameter that can be used during the conversion.</param>
    /// <param name="culture">The culture information to be used during the conversion.</param>
    /// <returns>
    /// Returns <c>true</c> if the string is null or empty, and <c>false</c> otherwise.
    /// If <see cref="Invert"/> is <c>true</c>, the result is inverted.
    /// </returns>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Besides null and "", a boxed int 0 also counts as empty, so zero counts hide or show
        // like missing text. Whitespace-only strings and non-int zeros such as 0.0 do not count.
        var isEmpty =
            value == null || (value is string str && string.IsNullOrEmpty(str)) || value is 0;
        return Invert ? !isEmpty : isEmpty;
    }

    /// <summary>
    /// This conversion is not supported.
    /// </summary>
    /// <param name="value">The value to convert.</param>
    /// <param name="targetType">The target type of the conversion.</param>
    /// <param name="parameter">An optional parameter that can be used during the conversion.</param>
    /// <param name="culture">The culture information to be used during the conversion.</param>
    /// <returns>Throws <see cref="NotSupportedException"/> because convert back is not supported for this converter.</returns>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException(
            "NullOrEmptyToBooleanConverter does not support ConvertBack."
        );
    }
}
