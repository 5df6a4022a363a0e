using System.Collections.Specialized;
using OblaDor.Maui.Application.Common;
using OblaDor.Maui.Application.Interfaces.Collections;
using OblaDor.Maui.Application.Interfaces.Services;
using OblaDor.Maui.Application.Navigation;
using OblaDor.Maui.Core.Services;
using OblaDor.Maui.Interfaces;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;

namespace OblaDor.Maui.ViewModels;

/// <summary>
/// Base of page models shown inside a market. Id is the selected market: it follows the app state when
/// the page appears and whenever the selected market changes, and each change calls OnMarketIdChanged
/// and reloads MarketViewModel.
/// </summary>
public abstract partial class BaseMarketPageModel : BasePageModel
{
    protected readonly IAppStateManager appStateManager;
    protected readonly IAppNavigation appNavigation;
    protected readonly ILiveService _liveService;
    protected readonly IMarketService _marketService;
    protected readonly IExceptionHandlerService exceptionHandlerService;
    protected readonly ISyncService _syncService;

    private IObservableDisposableCollection<MarketViewModel>? _marketViewModels;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(MarketId), nameof(SelectedMarketId))]
    private int? id;

    [ObservableProperty]
    private MarketViewModel marketViewModel = new();

    [ObservableProperty]
    private string? marketLogoUrl;

    protected BaseMarketPageModel(ILogger logger, IDataSourceManager dataSourceManager, IAlertService alertService,
        IAppStateManager appStateManager, IAppNavigation appNavigation, ILiveService liveService,
        IMarketService marketService, IExceptionHandlerService exceptionHandlerService, ISyncService syncService)
        : base(logger, dataSourceManager, alertService)
    {
        this.appStateManager = appStateManager;
        this.appNavigation = appNavigation;
        _liveService = liveService;
        _marketService = marketService;
        this.exceptionHandlerService = exceptionHandlerService;
        _syncService = syncService;

        // Id is not set here: derived constructors have not run yet, so OnMarketIdChanged waits for
        // OnAppearing or the next market change.
        this.appStateManager.SelectedMarketChanged += AppStateManager_SelectedMarketChanged;
        this.appStateManager.UserChanged += AppStateManager_UserChanged;
    }

    /// <summary>
    /// The selected market id, 0 when none is selected.
    /// </summary>
    public int MarketId => Id ?? 0;

    public int? SelectedMarketId => Id;

    public string? UserInitials => appStateManager.AppState?.User?.Initials;

    public bool UserIsVisible => appStateManager.AppState?.User is not null;

    public override async Task OnAppearing(bool firstAppearing)
    {
        await base.OnAppearing(firstAppearing);

        Id = appStateManager.AppState?.NavigationRoute.SelectedMarketId;
    }

    protected virtual void OnMarketIdChanged()
    {
    }

    protected virtual void OnShortChannelNameChanged(string shortChannelName)
    {
    }

    /// <summary>
    /// Sets MarketLogoUrl to the selected market's event logo.
    /// </summary>
    protected void UpdateMarketLogoUrl()
    {
        MarketLogoUrl = Id is { } marketId
            ? _marketService.GetMarketPageItem(marketId).FirstOrDefault()?.Market?.eventLogoUrl
            : null;
    }

    /// <summary>
    /// Opens the exhibitor's profile in place of the drawer the caller was opened from.
    /// </summary>
    protected void ShowroomDetails(string exhibitorId)
    {
        appNavigation.Pop();
        appNavigation.Push<ExhibitorProfilePageModel>(new Dictionary<string, object>
        {
            { QueryParameterNames.MarketId, MarketId },
            { QueryParameterNames.ExhibitorId, exhibitorId }
        });
    }

    [RelayCommand]
    private void ShowProfile() => appNavigation.Push<ProfileViewModel>();

    partial void OnIdChanged(int? value)
    {
        // Derived classes reset their state first, so the MarketViewModel change that follows finds it
        // reset (MarketPlanTabViewModel opens its first sub-tab on that change).
        OnMarketIdChanged();
        LoadMarketViewModel();
    }

    partial void OnMarketViewModelChanged(MarketViewModel value)
    {
        if (!string.IsNullOrEmpty(value.ShortChannelName))
        {
            OnShortChannelNameChanged(value.ShortChannelName);
        }
    }

    private void LoadMarketViewModel()
    {
        DisposeMarketViewModels();

        if (Id is not { } marketId)
        {
            MarketViewModel = new MarketViewModel();
            return;
        }

        try
        {
            _marketViewModels = _liveService.CreateLiveCollection(_marketService.GetMarketPageItem(marketId), Logger,
                (dataModel, _) => new MarketViewModel(dataModel), OnError);
            _marketViewModels.CollectionChanged += MarketViewModels_CollectionChanged;
            MarketViewModels_CollectionChanged(_marketViewModels, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
        catch (Exception e)
        {
            exceptionHandlerService.HandleThrownException(e);
            Alert(e);
        }
    }

    private void MarketViewModels_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        if (_marketViewModels?.FirstOrDefault() is { } loadedMarketViewModel)
        {
            MarketViewModel = loadedMarketViewModel;
        }
    }

    private void DisposeMarketViewModels()
    {
        if (_marketViewModels is not null)
        {
            _marketViewModels.CollectionChanged -= MarketViewModels_CollectionChanged;
            _marketViewModels.Dispose();
            _marketViewModels = null;
        }
    }

    private void AppStateManager_SelectedMarketChanged(SelectedMarketChangedEventArgs e)
    {
        Id = e.NewSelectedMarketId;
    }

    private void AppStateManager_UserChanged(UserChangedEventArgs e)
    {
        OnPropertyChanged(nameof(UserInitials));
        OnPropertyChanged(nameof(UserIsVisible));
    }

    public override void Dispose()
    {
        appStateManager.SelectedMarketChanged -= AppStateManager_SelectedMarketChanged;
        appStateManager.UserChanged -= AppStateManager_UserChanged;
        DisposeMarketViewModels();

        base.Dispose();
    }
}
