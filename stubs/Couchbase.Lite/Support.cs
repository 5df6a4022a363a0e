// Part of a stand-in for the Couchbase Lite package (not served here), written from the app's calls.
namespace Couchbase.Lite.Support;

/// <summary>Android start-up hook; nothing needs activating in the stand-in.</summary>
public static class Droid
{
    public static void Activate(object context)
    {
        ArgumentNullException.ThrowIfNull(context);
    }
}
