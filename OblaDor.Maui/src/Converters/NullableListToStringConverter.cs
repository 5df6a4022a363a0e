/*
 * Extends the toolkit's ListToStringConverter so that a null list yields an empty string and never
 * reaches the base converter. A non-null list is passed to the base with the same parameter and
 * culture.
 */
using System.Collections;
using System.Globalization;
using CommunityToolkit.Maui.Converters;

namespace OblaDor.Maui.Converters;

public class NullableListToStringConverter : ListToStringConverter
{
    public override string ConvertFrom(
        IEnumerable value,
        string parameter = null,
        CultureInfo culture = null
    )
    {
        if (value != null)
        {
            return base.ConvertFrom(value, parameter, culture);
        }
        return string.Empty;
    }
}
