namespace OblaDor.Maui.Core.Extensions
{
    /// <summary>
    /// Type names for log messages.
    /// </summary>
    public static class TypeExtensions
    {
        public static string ToFullName(this Type type) => type.FullName ?? type.Name;
    }
}
