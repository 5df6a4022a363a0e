using OblaDor.Maui.Application.Models;

namespace OblaDor.Maui.Converters;

/// <summary>
/// A one-shot sync's progress as a ProgressBar value: Completed / Total, between 0 and 1; 0 for no
/// status or no total yet.
/// </summary>
public class OneShotSyncStatusToProgressDoubleConverter : IValueConverter
{
    public object? Convert(object? value, Type? targetType, object? parameter, System.Globalization.CultureInfo? culture)
    {
        if (value is SyncStatus { Total: > 0 } syncStatus)
        {
            return Math.Clamp((double)syncStatus.Completed / syncStatus.Total, 0d, 1d);
        }

        return 0d;
    }

    public object? ConvertBack(object? value, Type? targetType, object? parameter, System.Globalization.CultureInfo? culture)
    {
        throw new NotSupportedException();
    }
}
