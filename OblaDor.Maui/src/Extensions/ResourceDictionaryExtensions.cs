namespace OblaDor.Maui.Extensions;

/// <summary>
/// Typed lookups into a ResourceDictionary.
/// </summary>
public static class ResourceDictionaryExtensions
{
    // this method will throw an exception if the resource is not found.
    // the method is not intended to return null. that's intentional.
    public static T GetResource<T>(this ResourceDictionary resourceDictionary, string key)
    {
        // A key that is present but holds a value of another type fails in the same way as a
        // missing key.
        if (resourceDictionary.TryGetValue(key, out var value) && value is T resource)
        {
            return resource;
        }

        // The key is passed as the parameter name.
        throw new ArgumentNullException(key);
    }
}
