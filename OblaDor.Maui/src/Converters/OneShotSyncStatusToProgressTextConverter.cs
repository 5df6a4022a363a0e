/*
 * Maps a SyncStatus to a progress label: Connecting and Busy get fixed English text, every other
 * status gets an empty string, and converting back is not supported.
 */
using OblaDor.Maui.Application.Models;

namespace OblaDor.Maui.Converters;

public class OneShotSyncStatusToProgressTextConverter : IValueConverter
{
    public object? Convert(object? value, Type? targetType, object? parameter, System.Globalization.CultureInfo? culture)
    {
        // Stays null when the value is not a SyncStatus, including a null value, so the binding
        // receives null rather than an empty string.
        string? text = null;
        if (value is SyncStatus syncStatus)
        {
            switch (syncStatus.Status)
            {
                case SyncReplicatorStatus.Connecting:
                    text = "Connecting";
                    break;

                case SyncReplicatorStatus.Idle:
                    text = string.Empty; // Bis die Synchronisation tatsächlich beginnt, muss der Text leer sein
                    break;

                case SyncReplicatorStatus.Busy:
                    text = "Synchronizing";
                    break;

                default:
                    text = string.Empty; // Den Sync-Text gar nicht anzeigen, für die anderen Zustände
                    break;
            }
        }

        return text;
    }

    public object? ConvertBack(object? value, Type? targetType, object? parameter, System.Globalization.CultureInfo? culture)
    {
        // The converter only works one way, so any call to convert back throws.
        throw new NotSupportedException();
    }
}
