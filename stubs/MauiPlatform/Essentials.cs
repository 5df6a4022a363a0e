// Stand-in for the phone's platform part of MAUI (not available on plain net10.0): the Essentials device services.
// The net10.0 build of Microsoft.Maui.Essentials throws NotImplementedInReferenceAssemblyException for all of them;
// MauiPlatformHost.Install() puts these in through Essentials' own internal SetDefault/SetCurrent hooks.
using System.Globalization;
using System.Reflection;
using System.Reflection.Emit;
using System.Text.Json;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Media;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;

namespace MauiPlatform;

/// <summary>What the app asked the phone to do outside itself; tests read these.</summary>
public static class Recorded
{
    public static readonly List<Uri> Launched = new();          // Launcher.OpenAsync / TryOpenAsync
    public static readonly List<string> OpenedFiles = new();    // Launcher.OpenAsync(OpenFileRequest)
    public static readonly List<Uri> Browsed = new();           // Browser.OpenAsync
    public static readonly List<EmailMessage> Emails = new();   // Email.ComposeAsync
    public static readonly List<string> Dialed = new();         // PhoneDialer.Open
    public static readonly List<HapticFeedbackType> Haptics = new();
    public static readonly List<string> Alerts = new();         // "title|message|accept|cancel" of DisplayAlert/ActionSheet/Prompt
    public static readonly List<Exception> LoopExceptions = new(); // thrown by work on the UI loop (a phone would crash)

    internal static void Add<T>(List<T> list, T item) { lock (list) list.Add(item); }

    public static void Clear()
    {
        foreach (var l in new System.Collections.IList[] { Launched, OpenedFiles, Browsed, Emails, Dialed, Haptics, Alerts, LoopExceptions })
            lock (l) l.Clear();
    }
}

public sealed class HeadlessPreferences(string? file) : IPreferences
{
    private readonly Dictionary<string, Dictionary<string, string>> _sets = Load(file);

    private static Dictionary<string, Dictionary<string, string>> Load(string? file) =>
        file is not null && File.Exists(file)
            ? JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, string>>>(File.ReadAllText(file)) ?? new()
            : new();

    private Dictionary<string, string> Set(string? sharedName)
    {
        var name = sharedName ?? "";
        if (!_sets.TryGetValue(name, out var set)) _sets[name] = set = new();
        return set;
    }

    private void Save() { if (file is not null) File.WriteAllText(file, JsonSerializer.Serialize(_sets)); }

    public bool ContainsKey(string key, string? sharedName = null) { lock (_sets) return Set(sharedName).ContainsKey(key); }
    public void Remove(string key, string? sharedName = null) { lock (_sets) { Set(sharedName).Remove(key); Save(); } }
    public void Clear(string? sharedName = null) { lock (_sets) { Set(sharedName).Clear(); Save(); } }

    public void Set<T>(string key, T value, string? sharedName = null)
    {
        lock (_sets)
        {
            if (value is null) Set(sharedName).Remove(key);
            else Set(sharedName)[key] = value switch
            {
                DateTime d => d.ToBinary().ToString(CultureInfo.InvariantCulture),
                DateTimeOffset o => o.ToString("O", CultureInfo.InvariantCulture),
                IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
                _ => value.ToString()!,
            };
            Save();
        }
    }

    public T Get<T>(string key, T defaultValue, string? sharedName = null)
    {
        string? raw;
        lock (_sets) if (!Set(sharedName).TryGetValue(key, out raw)) return defaultValue;
        var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
        object value = type == typeof(DateTime) ? DateTime.FromBinary(long.Parse(raw, CultureInfo.InvariantCulture))
            : type == typeof(DateTimeOffset) ? DateTimeOffset.Parse(raw, CultureInfo.InvariantCulture)
            : Convert.ChangeType(raw, type, CultureInfo.InvariantCulture);
        return (T)value;
    }
}

public sealed class HeadlessSecureStorage : ISecureStorage
{
    /// <summary>
    /// Values live only in this dictionary for the life of the object, in plain text and gone at
    /// process exit, unlike MAUI's SecureStorage, which keeps them encrypted in platform storage
    /// across app restarts.
    /// </summary>
    private readonly Dictionary<string, string> _values = new();
    public Task<string?> GetAsync(string key) { lock (_values) return Task.FromResult(_values.TryGetValue(key, out var v) ? v : null); }
    public Task SetAsync(string key, string value) { lock (_values) _values[key] = value; return Task.CompletedTask; }
    public bool Remove(string key) { lock (_values) return _values.Remove(key); }
    public void RemoveAll() { lock (_values) _values.Clear(); }
}

public sealed class HeadlessAppInfo : IAppInfo
{
    public string PackageName { get; set; } = "com.example.app";
    public string Name { get; set; } = "App";
    public string VersionString { get; set; } = "1.0.0";
    public Version Version => Version.Parse(VersionString);
    public string BuildString { get; set; } = "1";
    public AppTheme RequestedTheme { get; set; } = AppTheme.Light;
    public AppPackagingModel PackagingModel => AppPackagingModel.Packaged;
    public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;
    /// <summary>
    /// Records an app-settings: URI in Recorded.Launched instead of opening the system settings
    /// page for the app, as MAUI does.
    /// </summary>
    public void ShowSettingsUI() => Recorded.Add(Recorded.Launched, new Uri("app-settings:"));
}

public sealed class HeadlessDeviceInfo : IDeviceInfo
{
    public string Model { get; set; } = "Headless";
    public string Manufacturer { get; set; } = "MauiPlatform";
    public string Name { get; set; } = "headless-phone";
    public string VersionString { get; set; } = "14.0";
    public Version Version => Version.Parse(VersionString);
    public DevicePlatform Platform { get; set; } = DevicePlatform.Android;
    public DeviceIdiom Idiom { get; set; } = DeviceIdiom.Phone;
    public DeviceType DeviceType { get; set; } = DeviceType.Physical;
}

public sealed class HeadlessConnectivity : IConnectivity
{
    private NetworkAccess _access = NetworkAccess.Internet;
    public IEnumerable<ConnectionProfile> ConnectionProfiles =>
        _access == NetworkAccess.None ? [] : [ConnectionProfile.WiFi];

    /// <summary>Settable: a change raises ConnectivityChanged, as the phone does when the network comes or goes.</summary>
    public NetworkAccess NetworkAccess
    {
        get => _access;
        set
        {
            if (_access == value) return;
            _access = value;
            ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs(value, ConnectionProfiles));
        }
    }

    public event EventHandler<ConnectivityChangedEventArgs>? ConnectivityChanged;
}

public sealed class HeadlessFileSystem(string root) : IFileSystem
{
    public string CacheDirectory { get; } = Directory.CreateDirectory(Path.Combine(root, "cache")).FullName;
    public string AppDataDirectory { get; } = Directory.CreateDirectory(Path.Combine(root, "files")).FullName;

    /// <summary>The app package is the app's output folder (MauiAsset items are copied there with their LogicalName).</summary>
    public string PackageDirectory { get; set; } = AppContext.BaseDirectory;

    private string PackagePath(string filename) =>
        Path.Combine(PackageDirectory, filename.Replace('\\', '/').TrimStart('/'));

    public Task<Stream> OpenAppPackageFileAsync(string filename)
    {
        var path = PackagePath(filename);
        if (!File.Exists(path)) throw new FileNotFoundException($"App package file not found: {filename}", path);
        return Task.FromResult<Stream>(File.OpenRead(path));
    }

    public Task<bool> AppPackageFileExistsAsync(string filename) => Task.FromResult(File.Exists(PackagePath(filename)));
}

public sealed class HeadlessLauncher : ILauncher
{
    /// <summary>
    /// Says yes to every URI, unlike MAUI, which asks the platform whether some app can handle it.
    /// </summary>
    public Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(true);
    public Task<bool> OpenAsync(Uri uri) { Recorded.Add(Recorded.Launched, uri); return Task.FromResult(true); }
    public Task<bool> OpenAsync(OpenFileRequest request) { Recorded.Add(Recorded.OpenedFiles, request.File?.FullPath ?? ""); return Task.FromResult(true); }
    /// <summary>
    /// Records the URI and reports true for every URI, where MAUI's TryOpenAsync returns false when
    /// no app can open it.
    /// </summary>
    public Task<bool> TryOpenAsync(Uri uri) => OpenAsync(uri);
}

public sealed class HeadlessBrowser : IBrowser
{
    public Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options) { Recorded.Add(Recorded.Browsed, uri); return Task.FromResult(true); }
}

public sealed class HeadlessEmail : IEmail
{
    public bool IsComposeSupported => true;
    /// <summary>
    /// Records a null message as an empty EmailMessage and returns at once, where MAUI opens the
    /// mail app's compose screen.
    /// </summary>
    public Task ComposeAsync(EmailMessage? message) { Recorded.Add(Recorded.Emails, message ?? new EmailMessage()); return Task.CompletedTask; }
}

public sealed class HeadlessPhoneDialer : IPhoneDialer
{
    public bool IsSupported => true;
    /// <summary>
    /// Takes any string, empty included, where MAUI's PhoneDialer.Open throws ArgumentNullException
    /// for a null or blank number.
    /// </summary>
    public void Open(string number) => Recorded.Add(Recorded.Dialed, number);
}

public sealed class HeadlessHaptics : IHapticFeedback
{
    public bool IsSupported => true;
    public void Perform(HapticFeedbackType type) => Recorded.Add(Recorded.Haptics, type);
}

public sealed class HeadlessDeviceDisplay : IDeviceDisplay
{
    public bool KeepScreenOn { get; set; }
    public DisplayInfo MainDisplayInfo { get; set; } = new(1080, 2400, 2.75, DisplayOrientation.Portrait, DisplayRotation.Rotation0, 60);
#pragma warning disable CS0067 // the screen never turns here
    /// <summary>
    /// Setting MainDisplayInfo does not raise this event, where MAUI raises it when the rotation or
    /// density of the display changes.
    /// </summary>
    public event EventHandler<DisplayInfoChangedEventArgs>? MainDisplayInfoChanged;
#pragma warning restore CS0067
}

/// <summary>Picks/captures return <see cref="NextFile"/> (null = the user cancelled).</summary>
public sealed class HeadlessMediaPicker : IMediaPicker
{
    /// <summary>Full path of the photo/video the "user" picks next. Give a content type: FileResult cannot guess one on net10.0.</summary>
    public string? NextFile { get; set; }
    public string NextContentType { get; set; } = "image/jpeg";

    private FileResult? Next() => NextFile is null ? null : ReadableFile.Create(NextFile, NextContentType);
    private List<FileResult> NextList() => Next() is { } f ? [f] : [];

    public bool IsCaptureSupported => true;
    /// <summary>
    /// Every pick and capture ignores its options and returns the same NextFile, and no camera
    /// opens; the multi-pick methods give at most one file.
    /// </summary>
    public Task<FileResult?> PickPhotoAsync(MediaPickerOptions? options = null) => Task.FromResult(Next());
    public Task<List<FileResult>> PickPhotosAsync(MediaPickerOptions? options = null) => Task.FromResult(NextList());
    public Task<FileResult?> CapturePhotoAsync(MediaPickerOptions? options = null) => Task.FromResult(Next());
    public Task<FileResult?> PickVideoAsync(MediaPickerOptions? options = null) => Task.FromResult(Next());
    public Task<List<FileResult>> PickVideosAsync(MediaPickerOptions? options = null) => Task.FromResult(NextList());
    public Task<FileResult?> CaptureVideoAsync(MediaPickerOptions? options = null) => Task.FromResult(Next());
}

/// <summary>
/// FileResult whose OpenReadAsync works: on net10.0 FileBase.OpenReadAsync calls an internal virtual
/// PlatformOpenReadAsync that throws. A type emitted at run time (with IgnoresAccessChecksTo, which the
/// runtime honours for dynamic assemblies) overrides it to open the file at FullPath.
/// </summary>
public static class ReadableFile
{
    private static readonly Lazy<Type> FileType = new(Emit);

    public static FileResult Create(string fullPath, string contentType) =>
        (FileResult)Activator.CreateInstance(FileType.Value, fullPath, contentType)!;

    public static Task<Stream> Open(FileBase file) => Task.FromResult<Stream>(File.OpenRead(file.FullPath));

    private static Type Emit()
    {
        var asm = AssemblyBuilder.DefineDynamicAssembly(new AssemblyName("MauiPlatform.Files"), AssemblyBuilderAccess.Run);
        var module = asm.DefineDynamicModule("MauiPlatform.Files");
        var attr = module.DefineType("System.Runtime.CompilerServices.IgnoresAccessChecksToAttribute",
            TypeAttributes.Public | TypeAttributes.Sealed, typeof(Attribute));
        var attrCtor = attr.DefineConstructor(MethodAttributes.Public, CallingConventions.Standard, [typeof(string)]);
        var il = attrCtor.GetILGenerator();
        il.Emit(OpCodes.Ldarg_0);
        il.Emit(OpCodes.Call, typeof(Attribute).GetConstructor(BindingFlags.Instance | BindingFlags.NonPublic, Type.EmptyTypes)!);
        il.Emit(OpCodes.Ret);
        asm.SetCustomAttribute(new CustomAttributeBuilder(attr.CreateType().GetConstructor([typeof(string)])!,
            [typeof(FileBase).Assembly.GetName().Name!]));

        var type = module.DefineType("ReadableFileResult", TypeAttributes.Public | TypeAttributes.Sealed, typeof(FileResult));
        var ctor = type.DefineConstructor(MethodAttributes.Public, CallingConventions.Standard, [typeof(string), typeof(string)]);
        il = ctor.GetILGenerator();
        il.Emit(OpCodes.Ldarg_0);
        il.Emit(OpCodes.Ldarg_1);
        il.Emit(OpCodes.Ldarg_2);
        il.Emit(OpCodes.Call, typeof(FileResult).GetConstructor([typeof(string), typeof(string)])!);
        il.Emit(OpCodes.Ret);
        var baseOpen = typeof(FileBase).GetMethod("PlatformOpenReadAsync", BindingFlags.Instance | BindingFlags.NonPublic)!;
        var open = type.DefineMethod(baseOpen.Name, MethodAttributes.Assembly | MethodAttributes.Virtual | MethodAttributes.HideBySig,
            typeof(Task<Stream>), Type.EmptyTypes);
        il = open.GetILGenerator();
        il.Emit(OpCodes.Ldarg_0);
        il.Emit(OpCodes.Call, typeof(ReadableFile).GetMethod(nameof(Open))!);
        il.Emit(OpCodes.Ret);
        type.DefineMethodOverride(open, baseOpen);
        return type.CreateType();
    }
}
