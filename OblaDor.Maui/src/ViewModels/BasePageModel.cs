using OblaDor.Maui.Application.Common;
using OblaDor.Maui.Application.Interfaces.Services;
using OblaDor.Maui.Extensions;
using OblaDor.Maui.Interfaces;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Maui;

namespace OblaDor.Maui.ViewModels;

/// <summary>
/// Base of every page model. The page (BaseContentPage) forwards its OnAppearing, OnDisappearing and
/// OnNavigatedTo; the data source's Pausing and Resumed events reach OnPausing and OnResumed until Dispose.
/// </summary>
public abstract partial class BasePageModel : BaseViewModel
{
    private readonly IDataSourceManager _dataSourceManager;
    private IAppStateManager? _resolvedAppStateManager;

    protected readonly IAlertService alertService;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsNotBusy))]
    private bool isBusy;

    protected BasePageModel(ILogger logger, IDataSourceManager dataSourceManager, IAlertService alertService)
    {
        Logger = logger;
        _dataSourceManager = dataSourceManager;
        this.alertService = alertService;

        _dataSourceManager.Pausing += OnPausing;
        _dataSourceManager.Resumed += OnResumed;
    }

    protected ILogger Logger { get; }

    public bool IsNotBusy => !IsBusy;

    protected bool IsDebug
    {
        get
        {
#if DEBUG
            return true;
#else
            return false;
#endif
        }
    }

    /// <summary>
    /// Resolved from the app's services on first use, so page models that take no IAppStateManager can read
    /// the app state.
    /// </summary>
    protected IAppStateManager AppStateManager => _resolvedAppStateManager ??=
        (IPlatformApplication.Current?.Services
         ?? Microsoft.Maui.Controls.Application.Current?.Handler?.MauiContext?.Services
         ?? throw new InvalidOperationException("The app's services are not available yet."))
        .GetRequiredService<IAppStateManager>();

    public virtual Task OnAppearing(bool firstAppearing)
    {
        if (firstAppearing)
        {
            Logger.LogTrace(LoggingConstants.PageModelFirstAppearing);
        }

        Logger.LogTrace(LoggingConstants.PageModelAppearing, !firstAppearing);
        return Task.CompletedTask;
    }

    public virtual Task OnDisappearing()
    {
        Logger.LogTrace(LoggingConstants.PageModelDisappearing);
        return Task.CompletedTask;
    }

    public virtual Task OnNavigatedTo(bool firstNavigation) => Task.CompletedTask;

    protected virtual void OnPausing(object? sender, EventArgs e)
    {
    }

    protected virtual void OnResumed(object? sender, EventArgs e)
    {
    }

    /// <summary>
    /// Shows the exception's message in an alert; the alert is shown on the main thread and not awaited.
    /// </summary>
    protected void Alert(Exception e)
    {
        alertService.ShowAlert("Error", e.Message);
    }

    /// <summary>
    /// Error handler for live collections (EventHandler&lt;Exception&gt;): logs and alerts.
    /// </summary>
    protected void OnError(object? sender, Exception e)
    {
        Logger.LogError(e, "Error reported by {Sender}", sender);
        Alert(e);
    }

    /// <summary>
    /// For errors caught by the page (its async void handlers): logs and alerts.
    /// </summary>
    public virtual Task HandleException(Exception exception)
    {
        Logger.LogError(exception, "Unhandled page error");
        return alertService.ShowAlertAsync("Error", exception.Message);
    }

    public override void Dispose()
    {
        _dataSourceManager.Pausing -= OnPausing;
        _dataSourceManager.Resumed -= OnResumed;

        base.Dispose();
    }
}
