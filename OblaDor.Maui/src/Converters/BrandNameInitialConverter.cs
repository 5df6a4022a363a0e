using System.Globalization;

namespace OblaDor.Maui.Converters;

public class BrandNameInitialConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Null, empty or whitespace-only names fall through to an empty string.
        if (value is string brandName && !string.IsNullOrWhiteSpace(brandName))
        {
            // RemoveEmptyEntries keeps double spaces from producing empty words, so indexing [0]
            // on each word is safe.
            var words = brandName.Split(' ', StringSplitOptions.RemoveEmptyEntries);

            // Check if the brand name is a single word or has multiple words
            if (words.Length == 1)
            {
                // For a single word, return the first letter
                return words[0][0].ToString().ToUpper();
            }
            else if (words.Length > 1)
            {
                // For multiple words, return the initials of the first two words
                return $"{words[0][0]}{words[1][0]}".ToUpper();
            }
        }

        return string.Empty; // If the brandName is null or empty, return an empty string
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
