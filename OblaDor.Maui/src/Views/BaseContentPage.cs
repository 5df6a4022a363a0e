/*
 * Base page for views bound to a page model. The constructor sets the binding context and reads
 * the light and dark background colours from the application resources. It then adds a status bar
 * behaviour styled for the current theme and subscribes to theme changes. The appearing,
 * disappearing and navigated-to overrides forward to the view model, passing first-time flags
 * where they apply. Any exception they raise is logged and handed to the exception handler
 * service, since `async void` overrides give callers nothing to await.
 */
using OblaDor.Maui.Core.Services;
using OblaDor.Maui.Extensions;
using OblaDor.Maui.ViewModels;
using CommunityToolkit.Maui.Behaviors;
using CommunityToolkit.Maui.Core;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Controls.Xaml;

namespace OblaDor.Maui.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public abstract class BaseContentPage<TBasePageModel> : ContentPage
where TBasePageModel : BasePageModel
{
    /// <summary>
    /// Set to true on the first call and never reset, so the view model sees a first-time flag of
    /// true only once per page instance.
    /// </summary>
    private bool hasAppeared;
    private bool hasBeenNavigatedTo;
    private readonly IExceptionHandlerService _exceptionHandlerService;
    private readonly ILogger<BaseContentPage<TBasePageModel>> _logger;
    private readonly Color primaryBackgroundLight;
    private readonly Color primaryBackgroundDark;
    private readonly Dictionary<AppTheme, Color> backgroundColorsByAppTheme;
    private readonly Dictionary<AppTheme, StatusBarStyle> statusBarStylesByAppTheme;

    /// <summary>
    /// Casts on every read, so replacing BindingContext with an object of another type makes this
    /// throw InvalidCastException.
    /// </summary>
    public TBasePageModel ViewModel => (TBasePageModel)BindingContext;

    protected BaseContentPage(TBasePageModel baseViewModel, IExceptionHandlerService exceptionHandlerService, ILogger<BaseContentPage<TBasePageModel>> logger)
    {
        _exceptionHandlerService = exceptionHandlerService;
        _logger = logger;
        BindingContext = baseViewModel;

        // Without a running Application, for example when the page is built outside the app, the
        // colours fall back to white and black instead of resource lookups.
        primaryBackgroundLight = Microsoft.Maui.Controls.Application.Current != null ? Microsoft.Maui.Controls.Application.Current.Resources.GetResource<Color>("PrimaryBackgroundLight") : Color.FromArgb("#FFFFFF");
        primaryBackgroundDark = Microsoft.Maui.Controls.Application.Current != null ? Microsoft.Maui.Controls.Application.Current.Resources.GetResource<Color>("PrimaryBackgroundDark") : Color.FromArgb("#000000");

        // Unspecified shares the light colour, so every AppTheme value has an entry and the
        // lookups below cannot miss.
        backgroundColorsByAppTheme = new()
        {
            { AppTheme.Dark, primaryBackgroundDark },
            { AppTheme.Light, primaryBackgroundLight },
            { AppTheme.Unspecified, primaryBackgroundLight },
        };

        // Dark backgrounds get light status bar content and light backgrounds get dark content,
        // keeping icons readable against the bar colour.
        statusBarStylesByAppTheme = new()
        {
            { AppTheme.Dark, StatusBarStyle.LightContent },
            { AppTheme.Light, StatusBarStyle.DarkContent },
            { AppTheme.Unspecified, StatusBarStyle.DarkContent },
        };

        if (Microsoft.Maui.Controls.Application.Current != null)
        {
            Behaviors.Add(new StatusBarBehavior()
            {
                StatusBarColor = GetStatusBarColor(Microsoft.Maui.Controls.Application.Current.RequestedTheme),
                StatusBarStyle = GetStatusBarStyle(Microsoft.Maui.Controls.Application.Current.RequestedTheme)
            });

            // Later theme switches are applied by Current_RequestedThemeChanged to the behaviour
            // added above.
            Microsoft.Maui.Controls.Application.Current.RequestedThemeChanged += Current_RequestedThemeChanged;
        }
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        _logger.LogTrace(LoggingConstants.ContentPageAppearing);

        try
        {
            // Read before the flag is set, so the first appearance passes true and every later one
            // passes false.
            var firstAppearing = !hasAppeared;
            hasAppeared = true;
            await ViewModel.OnAppearing(firstAppearing);
        }
        catch (Exception e)
        {
            await HandleException(e);
        }
    }

    protected override async void OnDisappearing()
    {
        base.OnDisappearing();
        _logger.LogTrace(LoggingConstants.ContentPageDisappearing);

        try
        {
            await ViewModel.OnDisappearing();
        }
        catch (Exception e)
        {
            await HandleException(e);
        }
    }

    protected override async void OnNavigatedTo(NavigatedToEventArgs args)
    {
        base.OnNavigatedTo(args);

        try
        {
            var firstNavigation = !hasBeenNavigatedTo;
            hasBeenNavigatedTo = true;
            await ViewModel.OnNavigatedTo(firstNavigation);
        }
        catch (Exception e)
        {
            await HandleException(e);
        }
    }

    /// <summary>
    /// For errors caught by the page's async void handlers: logged and passed to the exception handler.
    /// </summary>
    protected Task HandleException(Exception exception)
    {
        // Logs the runtime subclass name, so the entry identifies the concrete page rather than
        // this base type.
        _logger.LogError(exception, "{Page} error", GetType().Name);
        _exceptionHandlerService.HandleThrownException(exception);
        // Completes synchronously; the awaits in the handlers add no delay.
        return Task.CompletedTask;
    }

    private void Current_RequestedThemeChanged(object sender, AppThemeChangedEventArgs e)
    {
        // Updates every StatusBarBehavior attached to the page, not only the one added in the
        // constructor.
        foreach (var behavior in Behaviors)
        {
            if (behavior is StatusBarBehavior statusBarBehavior)
            {
                statusBarBehavior.StatusBarColor = GetStatusBarColor(e.RequestedTheme);
                statusBarBehavior.StatusBarStyle = GetStatusBarStyle(e.RequestedTheme);
            }
        }
    }

    private StatusBarStyle GetStatusBarStyle(AppTheme requestedTheme)
    {
        return statusBarStylesByAppTheme[requestedTheme];
    }

    private Color GetStatusBarColor(AppTheme requestedTheme)
    {
        return backgroundColorsByAppTheme[requestedTheme];
    }
}
