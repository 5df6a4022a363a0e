namespace OblaDor.Maui.Infrastructure.Data.Models
{
    /// <summary>
    /// Member names are lowercase, so their ToString text reads the same as in stored data.
    /// </summary>
    public enum ActivityType
    {
        manualCheckin,
        photo,
        badgeScan
    }
}
