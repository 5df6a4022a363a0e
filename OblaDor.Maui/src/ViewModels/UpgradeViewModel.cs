/*
 * Shows the upgrade prompt. ApplyQueryAttributes turns the navigation query into a title, a
 * required version, a message and a store URL. UpdateNow opens that URL with the platform
 * launcher. CurrentVersion is read once from IAppEnvironment when the instance is built.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using OblaDor.Maui.Application.Interfaces.Services;
using OblaDor.Maui.Application.Navigation;
using OblaDor.Maui.Core.Services;
using OblaDor.Maui.Interfaces;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.ApplicationModel;

namespace OblaDor.Maui.ViewModels;

/// <summary>
/// The upgrade prompt pushed by UpgradeRequiredNotificationHandler with the parameters IsMandatory,
/// MinVersion, Message and StoreUrl.
/// </summary>
public partial class UpgradeViewModel : BasePageModel, ITransientViewModel, IQueryAttributable
{
    private readonly IExceptionHandlerService _exceptionHandlerService;

    [ObservableProperty]
    private string? _title;

    [ObservableProperty]
    private string? _message;

    [ObservableProperty]
    private string? _requiredVersion;

    /// <summary>
    /// Not bound to the view; only UpdateNow reads it.
    /// </summary>
    private string? _storeUrl;

    public UpgradeViewModel(ILogger<UpgradeViewModel> logger,
        IDataSourceManager dataSourceManager,
        IAlertService alertService,
        IAppEnvironment appEnvironment,
        IExceptionHandlerService exceptionHandlerService)
        : base(logger, dataSourceManager, alertService)
    {
        _exceptionHandlerService = exceptionHandlerService;
        CurrentVersion = appEnvironment.VersionString;
    }

    public string CurrentVersion { get; }

    public void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        ArgumentNullException.ThrowIfNull(query);

        // A deep link delivers strings, the handler a bool.
        var isMandatory = query.TryGetValue(QueryParameterNames.IsMandatory, out var isMandatoryValue)
                          && bool.TryParse(isMandatoryValue?.ToString(), out var parsed) && parsed;
        // Mandatory only when the value's text parses as true. A bool true gives "True" and a
        // string "true" both parse; "yes", "1", null or a missing key give false and the "Update
        // Available" title.
        Title = isMandatory ? "Update Required" : "Update Available";
        // These three values must be strings; a value of any other type becomes null.
        RequiredVersion = query.TryGetValue(QueryParameterNames.MinVersion, out var minVersion) ? minVersion as string : null;
        Message = query.TryGetValue(QueryParameterNames.Message, out var message) ? message as string : null;
        _storeUrl = query.TryGetValue(QueryParameterNames.StoreUrl, out var storeUrl) ? storeUrl as string : null;
    }

    [RelayCommand]
    private async Task UpdateNow()
    {
        try
        {
            // With no URL, or a blank one, the button does nothing.
            if (!string.IsNullOrWhiteSpace(_storeUrl))
            {
                await Launcher.OpenAsync(_storeUrl);
            }
        }
        catch (Exception e)
        {
            _exceptionHandlerService.HandleThrownException(e);
            Alert(e);
        }
    }

    /// <summary>
    /// The URL is the command parameter given by the view, and the launcher opens it outside the
    /// app.
    /// </summary>
    [RelayCommand]
    private async Task HelpAndSupport(string url) => await Launcher.OpenAsync(url);
}
