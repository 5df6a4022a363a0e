using CommunityToolkit.Mvvm.Input;
using OblaDor.Maui.Application.Interfaces.Services;
using OblaDor.Maui.Exceptions;
using OblaDor.Maui.Interfaces;
using Microsoft.Extensions.Logging;

namespace OblaDor.Maui.ViewModels;

/// <summary>
/// Developer tools, opened from the landing page's version label in debug builds.
/// </summary>
public partial class DeveloperToolsPageModel : BasePageModel, ITransientViewModel
{
    private readonly IAppNavigation _appNavigation;

    public DeveloperToolsPageModel(ILogger<DeveloperToolsPageModel> logger, IDataSourceManager dataSourceManager,
        IAlertService alertService, IAppNavigation appNavigation)
        : base(logger, dataSourceManager, alertService)
    {
        _appNavigation = appNavigation;
    }

    [RelayCommand]
    private void GoBack() => _appNavigation.Pop();

    [RelayCommand]
    private void ShowGlyphs() => _appNavigation.Push<GlyphsPageModel>();

    [RelayCommand]
    private void ShowConfigurationItems() => _appNavigation.Push<ConfigurationItemsPageModel>();

    /// <summary>
    /// Crashes on purpose to test crash reporting.
    /// </summary>
    [RelayCommand]
    private void CrashApplication() => throw new CrashReportingTestException();
}
