using System.Globalization;

namespace OblaDor.Maui.Converters;

public class MarketPlanScheduleButtonConverter : IMultiValueConverter
{
    public object Convert(
        object[]? values,
        Type targetType,
        object? parameter,
        CultureInfo culture
    )
    {
        // Both values are read below, so a one-element array still throws.
        if (values == null || values?.Length == 0)
            return false;

        var buttonType = (string)parameter;
        // A null binding value counts as not saved.
        var isCalendarSaved = (bool?)values[0] ?? false;
        var isAppointmentsSaved = (bool?)values[1] ?? false;

        // The two buttons are never visible together: a saved calendar hides both; saved
        // appointments without a calendar show only Scheduled. Unknown parameters always hide.
        return buttonType switch
        {
            "calendar" => !isCalendarSaved && !isAppointmentsSaved, // Show Calendar button when neither Calendar nor Appointments are saved
            "scheduled" => isCalendarSaved ? false // Hide Scheduled button if Calendar is saved
            : isAppointmentsSaved, // show Scheduled button if Calendar not saved, but Appointments saved
            _ => false,
        };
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
}
