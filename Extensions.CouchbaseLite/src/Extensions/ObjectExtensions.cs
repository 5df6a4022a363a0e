namespace Extensions.CouchbaseLite.Extensions;

/// <summary>
/// Internal, so they never clash with the app's extensions of the same names.
/// </summary>
internal static class ObjectExtensions
{
    /// <summary>
    /// Returns obj as T, or throws ArgumentException. Null always throws.
    /// </summary>
    public static T EnsureType<T>(this object obj)
    {
        if (obj is not T returnObject)
        {
            throw new ArgumentException($"{nameof(obj)} must be of type: {typeof(T).ToFullName()}");
        }

        return returnObject;
    }

    public static string ToFullName(this Type type) => type.FullName ?? type.Name;
}
