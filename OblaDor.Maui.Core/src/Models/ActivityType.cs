namespace OblaDor.Maui.Core.Models
{
    /// <summary>
    /// Kinds of activity; the member name's ToString text is what is stored in activityType.
    /// </summary>
    public enum ActivityType
    {
        ManualCheckin,
        PhotoCaptured,
        ProductScanned
    }
}
