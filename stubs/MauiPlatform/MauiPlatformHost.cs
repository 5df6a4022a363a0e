// Stand-in for the phone's platform part of MAUI (not available on plain net10.0): what MauiApplication and
// MauiAppCompatActivity do on Android. Install() puts in the device services and the UI loop; StartAsync() builds
// the app, creates the Application and its Window, and runs the window lifecycle, all on the loop thread.
using System.Reflection;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Hosting;

namespace MauiPlatform;

public static class MauiPlatformHost
{
    private static readonly object Gate = new();
    private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Element, IMauiContext> Attached = new();

    public static LoopDispatcher Loop { get; private set; } = null!;
    /// <summary>Root of the app's sandbox: AppDataDirectory = {root}/files, CacheDirectory = {root}/cache, preferences.json.</summary>
    public static string DataDirectory { get; private set; } = "";

    public static HeadlessAppInfo AppInfo { get; } = new();
    public static HeadlessDeviceInfo DeviceInfo { get; } = new();
    public static HeadlessConnectivity Connectivity { get; } = new();
    public static HeadlessDeviceDisplay DeviceDisplay { get; } = new();
    public static HeadlessMediaPicker MediaPicker { get; } = new();
    public static HeadlessFileSystem FileSystem { get; private set; } = null!;
    public static HeadlessPreferences Preferences { get; private set; } = null!;

    /// <summary>The "user's" answers to DisplayAlert (true = accept), DisplayActionSheet (button text) and DisplayPrompt (text).</summary>
    public static Func<AlertArguments, bool> AlertAnswer { get; set; } = _ => false;
    public static Func<ActionSheetArguments, string?> ActionSheetAnswer { get; set; } = a => a.Cancel;
    public static Func<PromptArguments, string?> PromptAnswer { get; set; } = _ => null;

    public static MauiApp? MauiApp { get; private set; }
    public static Microsoft.Maui.Controls.Application? Application { get; private set; }
    public static Window? Window { get; private set; }

    /// <summary>
    /// Installs the UI loop (dispatcher provider + MainThread) and the Essentials services. Call once, before
    /// MauiProgram.CreateMauiApp(). <paramref name="dataDirectory"/> defaults to $MAUIPLATFORM_DATA or a fresh temp folder.
    /// </summary>
    public static void Install(string? dataDirectory = null)
    {
        lock (Gate)
        {
            if (Loop is not null) return;
            var given = dataDirectory ?? Environment.GetEnvironmentVariable("MAUIPLATFORM_DATA");
            DataDirectory = Directory.CreateDirectory(given
                ?? Path.Combine(Path.GetTempPath(), $"mauiplatform-{Environment.ProcessId}-{Guid.NewGuid():N}")).FullName;
            if (given is null) // a fresh sandbox per process, like a fresh install: removed at exit
                AppDomain.CurrentDomain.ProcessExit += (_, _) => { try { Directory.Delete(DataDirectory, true); } catch (IOException) { } };
            FileSystem = new HeadlessFileSystem(DataDirectory);
            Preferences = new HeadlessPreferences(Path.Combine(DataDirectory, "preferences.json"));

            Loop = new LoopDispatcher();
            DispatcherProvider.SetCurrent(Loop);
            Hook(typeof(MainThread), "SetCustomImplementation",
                (Func<bool>)(() => !Loop.IsDispatchRequired), (Action<Action>)(a => Loop.Dispatch(a)));

            var essentials = typeof(Microsoft.Maui.Storage.Preferences).Assembly;
            void Set(string type, object impl) => Hook(essentials.GetType(type, throwOnError: true)!, null, impl);
            Set("Microsoft.Maui.Storage.Preferences", Preferences);
            Set("Microsoft.Maui.Storage.SecureStorage", new HeadlessSecureStorage());
            Set("Microsoft.Maui.Storage.FileSystem", FileSystem);
            Set("Microsoft.Maui.ApplicationModel.AppInfo", AppInfo);
            Set("Microsoft.Maui.ApplicationModel.Launcher", new HeadlessLauncher());
            Set("Microsoft.Maui.ApplicationModel.Browser", new HeadlessBrowser());
            Set("Microsoft.Maui.ApplicationModel.Communication.Email", new HeadlessEmail());
            Set("Microsoft.Maui.ApplicationModel.Communication.PhoneDialer", new HeadlessPhoneDialer());
            Set("Microsoft.Maui.Devices.DeviceInfo", DeviceInfo);
            Set("Microsoft.Maui.Devices.DeviceDisplay", DeviceDisplay);
            Set("Microsoft.Maui.Devices.HapticFeedback", new HeadlessHaptics());
            Set("Microsoft.Maui.Networking.Connectivity", Connectivity);
            Set("Microsoft.Maui.Media.MediaPicker", MediaPicker);
            // Named font sizes ("Small", "Micro" ...) come from the platform.
            DependencyService.Register<Microsoft.Maui.Controls.Internals.IFontNamedSizeService, FontNamedSizes>();
        }
    }

    /// <summary>Calls the internal static SetDefault/SetCurrent (or <paramref name="method"/>) of an Essentials facade.</summary>
    private static void Hook(Type facade, string? method, params object[] args)
    {
        var m = facade.GetMethods(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)
            .FirstOrDefault(m => (method is null ? m.Name is "SetDefault" or "SetCurrent" : m.Name == method)
                                 && m.GetParameters().Length == args.Length)
            ?? throw new MissingMethodException(facade.FullName, method ?? "SetDefault/SetCurrent");
        m.Invoke(null, args);
    }

    /// <summary>Runs <paramref name="createMauiApp"/> (e.g. MauiProgram.CreateMauiApp) on the loop thread, then <see cref="StartAsync(Microsoft.Maui.Hosting.MauiApp)"/>.</summary>
    public static async Task<Window> StartAsync(Func<MauiApp> createMauiApp)
    {
        Install();
        var app = await Loop.Invoke(createMauiApp);
        return await StartAsync(app);
    }

    public static async Task<TApp> StartAsync<TApp>(MauiApp app) where TApp : Microsoft.Maui.Controls.Application
    {
        await StartAsync(app);
        return (TApp)Application!;
    }

    /// <summary>
    /// What Android does at launch: resolves IApplication (the App ctor runs), gives it a handler with the app's
    /// MauiContext, creates the Window in a window scope (App.CreateWindow: AppShell and the first page come up),
    /// then Created (App.OnStart) and Activated (the page's OnAppearing).
    /// </summary>
    public static Task<Window> StartAsync(MauiApp app)
    {
        Install();
        return Loop.Invoke(() =>
        {
            MauiApp = app;
            var application = app.Services.GetRequiredService<IApplication>();
            Application = application as Microsoft.Maui.Controls.Application;
            application.Handler = new HeadlessElementHandler(new MauiContext(app.Services));

            var scope = app.Services.CreateScope();
            var windowContext = new MauiContext(new WindowServices(scope.ServiceProvider));
            foreach (var init in windowContext.Services.GetServices<IMauiInitializeScopedService>())
                init.Initialize(windowContext.Services);

            var window = (Window)application.CreateWindow(new ActivationState(windowContext));
            Window = window;
            window.DescendantAdded += (_, e) => Attach(e.Element, windowContext);
            ((IWindow)window).Handler = new HeadlessElementHandler(windowContext);
            AttachTree(window.Page, windowContext);
            window.PropertyChanged += (_, e) =>
            {
                if (e.PropertyName == nameof(Window.Page)) AttachTree(window.Page, windowContext);
            };

            ((IWindow)window).Created();
            ((IWindow)window).Activated();
            return window;
        });
    }

    private static void AttachTree(Element? root, IMauiContext context)
    {
        if (root is null) return;
        foreach (var element in Descendants(root)) Attach(element, context);
        if (root is Shell shell) ShowCurrentContent(shell);
    }

    private static IEnumerable<Element> Descendants(Element e) =>
        new[] { e }.Concat(((IElementController)e).LogicalChildren.SelectMany(Descendants));

    /// <summary>
    /// What the platform does when an element comes on screen: pages (and the Shell) get a headless handler
    /// (so IsLoaded, Loaded, OnNavigatedTo and alerts work), and when a Shell item/section/content becomes
    /// current, its page is created from the ShellContent template, as a shell renderer would.
    /// </summary>
    private static void Attach(Element element, IMauiContext context)
    {
        if (element is Page page && page.Handler is null)
            page.Handler = new HeadlessViewHandler(context);
        if (element is Shell or ShellItem or ShellSection && Attached.TryAdd(element, context))
            element.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == "CurrentItem" && ((Element)sender!).FindParentOrSelf<Shell>() is { } shell)
                    ShowCurrentContent(shell);
            };
    }

    private static T? FindParentOrSelf<T>(this Element? e) where T : Element
    {
        while (e is not null and not T) e = e.Parent;
        return e as T;
    }

    private static void ShowCurrentContent(Shell shell)
    {
        if (shell.CurrentItem?.CurrentItem?.CurrentItem is IShellContentController content)
            content.GetOrCreateContent();
    }

    /// <summary>Runs <paramref name="work"/> on the loop thread (the UI thread) and awaits it.</summary>
    /// <remarks>Use InvokeAsync for work that returns a Task (GoToAsync): Invoke would not await it.</remarks>
    public static Task InvokeAsync(Func<Task> work) => Installed.InvokeAsync(work);
    public static Task<T> InvokeAsync<T>(Func<Task<T>> work) => Installed.InvokeAsync(work);
    public static Task<T> Invoke<T>(Func<T> work) => Installed.Invoke(work);
    public static Task Invoke(Action work) => Installed.Invoke(() => { work(); return true; });

    /// <summary>Waits until the loop has run what is queued now (and a few rounds of what that queues).</summary>
    public static Task IdleAsync(int rounds = 3) => Installed.DrainAsync(rounds);

    private static LoopDispatcher Installed { get { Install(); return Loop; } }

    /// <summary>The app goes to the background: OnDisappearing, then App.OnSleep.</summary>
    public static Task SleepAsync() => Invoke(() => { ((IWindow)Window!).Deactivated(); ((IWindow)Window!).Stopped(); });

    /// <summary>The app comes back: App.OnResume, then OnAppearing.</summary>
    public static Task ResumeAsync() => Invoke(() => { ((IWindow)Window!).Resumed(); ((IWindow)Window!).Activated(); });

    /// <summary>
    /// The phone's back button: BackButtonBehavior command, the page's OnBackButtonPressed, else Shell pops the stack
    /// (the pop itself runs on; call <see cref="IdleAsync"/> before reading the result). False = the app would close.
    /// </summary>
    public static Task<bool> BackButtonAsync() => Invoke(() => ((IWindow)Window!).BackButtonClicked());

    /// <summary>
    /// Closes the window (OnDisappearing, Window.Destroying), clears Application.Current and disposes the MauiApp's
    /// services, so a test can start another app in the same process (Routing's static routes stay registered).
    /// </summary>
    public static async Task StopAsync()
    {
        var app = MauiApp;
        await Invoke(() =>
        {
            // The process of a closed app ends on a phone; here animations still running must not tick on.
            if (Window?.Handler?.MauiContext?.Services.GetService<Microsoft.Maui.Animations.IAnimationManager>() is { } animations)
            {
                animations.AutoStartTicker = false;
                animations.Ticker.Stop();
            }
            if (Window is IWindow w) w.Destroying();
            Microsoft.Maui.Controls.Application.Current = null;
            Window = null;
            Application = null;
            MauiApp = null;
        });
        if (app is not null) await app.DisposeAsync();
    }

    /// <summary>An app link (intent with the app's scheme): App.OnAppLinkRequestReceived.</summary>
    public static Task SendAppLinkAsync(Uri uri) => Invoke(() => Application!.SendOnAppLinkRequestReceived(uri));

    /// <summary>The window's services, answering the keyed DisplayAlert/ActionSheet/Prompt delegates MAUI looks up.</summary>
    private sealed class WindowServices(IServiceProvider inner) : IServiceProvider, IKeyedServiceProvider
    {
        public object? GetService(Type serviceType) => inner.GetService(serviceType);

        public object? GetKeyedService(Type serviceType, object? serviceKey) => serviceKey switch
        {
            "Microsoft.Maui.Controls.DisplayAlert" when serviceType == typeof(Func<Page, AlertArguments, Task<bool>>) =>
                new Func<Page, AlertArguments, Task<bool>>((_, a) =>
                {
                    Recorded.Add(Recorded.Alerts, $"{a.Title}|{a.Message}|{a.Accept}|{a.Cancel}");
                    return Task.FromResult(AlertAnswer(a));
                }),
            "Microsoft.Maui.Controls.DisplayActionSheet" when serviceType == typeof(Func<Page, ActionSheetArguments, Task<string>>) =>
                new Func<Page, ActionSheetArguments, Task<string>>((_, a) =>
                {
                    Recorded.Add(Recorded.Alerts, $"{a.Title}|{string.Join(",", a.Buttons)}|{a.Destruction}|{a.Cancel}");
                    return Task.FromResult(ActionSheetAnswer(a)!);
                }),
            "Microsoft.Maui.Controls.DisplayPrompt" when serviceType == typeof(Func<Page, PromptArguments, Task<string>>) =>
                new Func<Page, PromptArguments, Task<string>>((_, a) =>
                {
                    Recorded.Add(Recorded.Alerts, $"{a.Title}|{a.Message}|{a.Accept}|{a.Cancel}");
                    return Task.FromResult(PromptAnswer(a)!);
                }),
            _ => (inner as IKeyedServiceProvider)?.GetKeyedService(serviceType, serviceKey),
        };

        public object GetRequiredKeyedService(Type serviceType, object? serviceKey) =>
            GetKeyedService(serviceType, serviceKey)
            ?? throw new InvalidOperationException($"No keyed service {serviceType} '{serviceKey}'.");
    }
}
