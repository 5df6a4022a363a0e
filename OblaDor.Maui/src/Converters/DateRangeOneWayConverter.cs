/*
 * Formats two nullable DateTimeOffset binding values as "start - end". The start drops its year
 * when both dates share a year, and the end drops its month when both share a month.
 */
using System.Globalization;
using System.Text;

namespace OblaDor.Maui.Converters;

public class DateRangeOneWayConverter : IMultiValueConverter
{
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        // These casts expect at least two values, each null or a DateTimeOffset. Any other type
        // throws.
        var beginDate = (DateTimeOffset?)values[0];
        var endDate = (DateTimeOffset?)values[1];

        var result = GetDateRangeText(beginDate, endDate); // Format the date range as a string
        return result;
    }

    public object[] ConvertBack(
        object value,
        Type[] targetTypes,
        object parameter,
        CultureInfo culture
    )
    {
        throw new NotImplementedException();
    }

    string GetDateRangeText(DateTimeOffset? start, DateTimeOffset? end)
    {
        // If either date is missing, both flags stay true, so whichever date exists is shown in
        // full.
        var differentMonths = true;
        var differentYears = true;
        if (start.HasValue && end.HasValue)
        {
            differentMonths = start.Value.Month != end.Value.Month;
            differentYears = start.Value.Year != end.Value.Year;
        }

        // For example, the 13th to the 20th of May in one year gives "May 13 - 20" followed by the
        // year. A range that crosses into a new year gives the full form on both sides. A null
        // start gives text that begins with " - ".
        var beginText = GetDateRangeTextElement(start, end, true, differentMonths, differentYears);
        var endText = GetDateRangeTextElement(start, end, false, differentMonths, differentYears);

        return beginText + " - " + endText;
    }

    string GetDateRangeTextElement(
        DateTimeOffset? start,
        DateTimeOffset? end,
        bool beginning,
        bool differentMonths,
        bool differentYears
    )
    {
        var sb = new StringBuilder();
        if (beginning && start.HasValue)
        {
            // Month names and digits follow the current culture. "dd" pads days below 10 with a
            // zero, so the 2nd becomes "02".
            sb.Append(start.Value.ToString("MMM dd")); //May 13

            if (differentYears)
                sb.AppendFormat(start.Value.ToString(" yyyy"));
        }
        else if (!beginning && end.HasValue)
        {
            // The year is always part of the end text, so it needs no separate check.
            if (differentMonths)
                sb.AppendFormat(
                    end.Value.ToString("MMM ")
                );

            sb.AppendFormat(
                end.Value.ToString("dd yyyy")
            );
        }

        return sb.ToString();
    }
}
