// Stand-in for the OneSignalSDK.DotNet package (not served here); written from the app's calls in
// OblaDor.Maui/src/Extensions/ServiceCollectionExtensions.cs and OblaDor.Maui/src/Handlers/UserChangedNotificationHandler.cs.
namespace OneSignalSDK.DotNet.Core.User;

public class PushSubscription
{
    public string? Id { get; set; }
    public bool OptedIn { get; set; }
    public string? Token { get; set; }
}

/// <summary>The push identity; keeps what Login, AddEmail and AddAlias give it so a test can read it.</summary>
public class UserManager
{
    private readonly object _lock = new();
    private readonly List<string> _emails = new();
    private readonly Dictionary<string, string> _aliases = new();

    public string? OneSignalId { get; private set; }

    /// <summary>The id given to OneSignal.Login; null when signed out.</summary>
    public string? ExternalId { get; internal set; }

    public PushSubscription PushSubscription { get; } = new();

    public IReadOnlyList<string> Emails
    {
        get { lock (_lock) { return _emails.ToArray(); } }
    }

    public IReadOnlyDictionary<string, string> Aliases
    {
        get { lock (_lock) { return new Dictionary<string, string>(_aliases); } }
    }

    public void AddEmail(string email)
    {
        lock (_lock)
        {
            _emails.Add(email);
        }
        Log.Write($"AddEmail {email}");
    }

    public void AddAlias(string label, string id)
    {
        lock (_lock)
        {
            _aliases[label] = id;
        }
        Log.Write($"AddAlias {label}={id}");
    }

    internal void StartAnonymous()
    {
        lock (_lock)
        {
            _emails.Clear();
            _aliases.Clear();
        }
        ExternalId = null;
        OneSignalId = Guid.NewGuid().ToString();
    }
}
