/*
 * A base view model for market tabs that keeps two live collections for the selected market:
 * content blocks for the subclass's Area, and market plan item cards. Each refresh method disposes
 * the previous collection, builds a new one through the live service from a service query, and
 * maps each data item to a card. Its refreshing flag is cleared later by a completion callback.
 * Commands open an exhibitor profile, open content URIs, or add and remove an exhibitor from the
 * plan, and all are gated on IsNotBusy. Dispose releases both collections before the base class.
 */
using System.Collections.Specialized;
using OblaDor.Maui.Application.Common;
using OblaDor.Maui.Application.Extensions;
using OblaDor.Maui.Application.Interfaces;
using OblaDor.Maui.Application.Interfaces.Collections;
using OblaDor.Maui.Application.Interfaces.Data;
using OblaDor.Maui.Application.Interfaces.Services;
using OblaDor.Maui.Application.Models;
using OblaDor.Maui.Core.Services;
using OblaDor.Maui.Extensions;
using OblaDor.Maui.Interfaces;
using OblaDor.Maui.Models;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Devices;

namespace OblaDor.Maui.ViewModels;

public abstract partial class BaseMarketContentBlocksTabViewModel : BaseMarketTabViewModel
{
    /// <summary>
    /// Protected so derived tabs can issue their own queries with the same services.
    /// </summary>
    protected readonly IMarketPlanService _marketPlanService;
    protected readonly IMarketContentBlockService _marketContentBlockService;
    protected readonly IBrandService _brandService;

    /// <summary>
    /// Null until the first refresh succeeds and again after DisposeMarketContentBlocks, so
    /// bindings must tolerate null.
    /// </summary>
    [ObservableProperty]
    private IObservableDisposableCollection<MarketContentBlockModel>? _marketContentBlocks;
    [ObservableProperty]
    private IObservableDisposableCollection<MarketPlanItemCard>? _marketPlanItemCards;

    /// <summary>
    /// Recomputed only in the collection-changed handler, so it keeps its last value (initially
    /// false) until the current collection raises an event.
    /// </summary>
    [ObservableProperty]
    private bool _hasMarketPlanItemCards = false;
    
    /// <summary>
    /// Set true when a refresh starts and cleared by the completion callback given to the live
    /// service, not in finally; NotifyPropertyChangedFor also notifies bindings of the inverted
    /// property.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsMarketContentBlocksQueryNotRefreshing))]
    private bool _isMarketContentBlocksQueryRefreshing;
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsMarketPlanItemCardsQueryNotRefreshing))]
    private bool _isMarketPlanItemCardsQueryRefreshing;

    /// <summary>
    /// Created once per view model and passed to every plan-card collection built by
    /// RefreshMarketPlanItemCardsQuery.
    /// </summary>
    private readonly MarketPlanItemCard _showAllCard = new(true);

    protected BaseMarketContentBlocksTabViewModel(
        ILogger logger,
        IDataSourceManager dataSourceManager,
        IAlertService alertService,
        IAppStateManager appStateManager,
        IAppNavigation appNavigation,
        IMarketService marketService,
        IExceptionHandlerService exceptionHandlerService,
        IMarketPlanService marketPlanService,
        ILiveService liveService,
        IMarketContentBlockService marketContentBlockService,
        IBrandService brandService,
        ISyncService syncService)
        : base(logger, dataSourceManager, alertService, appStateManager, appNavigation, liveService, marketService, exceptionHandlerService, syncService)
    {
        _marketPlanService = marketPlanService;
        _marketContentBlockService = marketContentBlockService;
        _brandService = brandService;
    }
     
    /// <summary>
    /// Each subclass picks its area; the enum's ToString name is the filter sent to the content
    /// block service.
    /// </summary>
    protected abstract MarketContentBlockArea Area { get; }

    public bool IsMarketPlanItemCardsQueryNotRefreshing => !IsMarketPlanItemCardsQueryRefreshing;
    public bool IsMarketContentBlocksQueryNotRefreshing => !IsMarketContentBlocksQueryRefreshing;

    protected void RefreshMarketContentBlocksQuery()
    {
        // Without a user, a route and a selected market id, the refresh does nothing and no flag
        // changes.
        if (appStateManager.AppState?.User is { } && appStateManager.AppState.NavigationRoute is { } && appStateManager.AppState.NavigationRoute.SelectedMarketId.HasValue)
        {
            try
            {
                // IsBusy covers only the synchronous setup and is reset in finally, while the
                // refreshing flag stays true until the live service calls back.
                IsBusy = true;
                IsMarketContentBlocksQueryRefreshing = true;
                Logger.LogRefreshingQuery(nameof(RefreshMarketContentBlocksQuery));
                // The old collection is disposed before the property is replaced, so at most one
                // live content block collection exists at a time.
                DisposeMarketContentBlocks();
                MarketContentBlocks = _liveService.CreateLiveCollection(
                    _marketContentBlockService.GetMarketContentBlockItems(appStateManager.AppState.User,
                        appStateManager.AppState.NavigationRoute.SelectedMarketId.Value, Area.ToString()), Logger,
                    ToMarketContentBlockCard, OnError,() =>
                    {
                        IsMarketContentBlocksQueryRefreshing = false;
                    });
            }
            catch (Exception e)
            {
                Alert(e);
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
    
    protected void RefreshMarketPlanItemCardsQuery()
    {
        if (appStateManager.AppState?.User is { } && appStateManager.AppState.NavigationRoute is { } && appStateManager.AppState.NavigationRoute.SelectedMarketId.HasValue)
        {
            try
            {
                IsBusy = true;
                IsMarketPlanItemCardsQueryRefreshing = true;
                Logger.LogRefreshingQuery(nameof(RefreshMarketPlanItemCardsQuery));
                // Disposing also detaches the collection-changed handler from the old collection.
                DisposeMarketPlanItemCards();
                MarketPlanItemCards = _liveService.CreateLiveCollection(
                    _marketPlanService.GetMarketPlanCardItems(appStateManager.AppState.User,
                        appStateManager.AppState.NavigationRoute.SelectedMarketId.Value), Logger,
                    ToMarketPlanItemCard, OnError, () =>
                    {
                        IsMarketPlanItemCardsQueryRefreshing = false;
                    }, _showAllCard);
                // Subscribed after assignment; DisposeMarketPlanItemCards removes it, so each
                // collection has exactly one subscription from this view model.
                MarketPlanItemCards.CollectionChanged += MarketPlanItemCardsOnCollectionChanged;
            }
            catch (Exception e)
            {
                Alert(e);
            }
            finally
            {
                IsBusy = false;
            }
        }
    }

    private void MarketPlanItemCardsOnCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        HasMarketPlanItemCards = MarketPlanItemCards is { } && MarketPlanItemCards.Any();
        Logger.LogCollectionChanged(e);
    }

    /// <summary>
    /// The index is ignored; every card receives the brand names currently held by the brand
    /// service.
    /// </summary>
    private MarketPlanItemCard ToMarketPlanItemCard(IMarketPlanTabItemDataModel dataModel, int index) =>
        new(dataModel, _brandService.BrandNames);
    
    [RelayCommand(CanExecute = nameof(IsNotBusy))]
    private void GoToExhibitor(MarketPlanItemCard itemCard)
    {
        // Id comes from the base class; without it there is no market to open the profile in, so
        // the command returns quietly.
        if (!Id.HasValue)
        {
            return;
        }
                
        try
        {
            IsBusy = true;
            // Parameter keys are the target page model's property names, so renaming those
            // properties changes the keys too.
            appNavigation.Push<ExhibitorProfilePageModel>(new Dictionary<string, object>
            {
                { nameof(ExhibitorProfilePageModel.MarketId), Id.Value },
                { nameof(ExhibitorProfilePageModel.ExhibitorId), itemCard.ExhibitorId }
            });
        }
        catch (Exception e)
        {
            Alert(e);
        }
        finally
        {
            IsBusy = false;
        }
    }
    
    [RelayCommand(CanExecute = nameof(IsNotBusy))]
    private async Task GoToFeaturedContentAsync(MarketContentBlockCardFeaturedContent featuredContent)
    {
        try
        {
            IsBusy = true;
            await OpenUriAsync(featuredContent.MarketContentBlockUri);
        }
        catch (Exception e)
        {
            Alert(e);
        }
        finally
        {
            IsBusy = false;
        }
    }
	
    [RelayCommand(CanExecute = nameof(IsNotBusy))]
    private void AddFeaturedContentToPlan(MarketContentBlockCardFeaturedContent featuredContent)
    {
        // Returns before any haptic feedback or busy state when the exhibitor id is empty or there
        // is no user or selected market.
        if (string.IsNullOrEmpty(featuredContent.ExhibitorId) || appStateManager.AppState?.User == null ||
            !(appStateManager.AppState.NavigationRoute.SelectedMarketId.HasValue)) return;

        try
        {
            IsBusy = true;
            HapticFeedback.Perform(HapticFeedbackType.Click);

            // Acts as a toggle: a card already in the plan is removed, otherwise it is added. The
            // card's own flag is not changed here.
            if (featuredContent.IsAddedToPlan)
            {
                _marketPlanService.RemoveExhibitorFromMarketPlan(
                    appStateManager.AppState.User.Id, appStateManager.AppState.NavigationRoute.SelectedMarketId.Value, featuredContent.ExhibitorId);
            }
            else
            {
                _marketPlanService.AddExhibitorToMarketPlan(
                    appStateManager.AppState.User.Id, appStateManager.AppState.NavigationRoute.SelectedMarketId.Value, featuredContent.ExhibitorId);
            }
        }
        catch (Exception e)
        {
            Alert(e);
        }
        finally
        {
            IsBusy = false;
        }
    }
    
    [RelayCommand(CanExecute = nameof(IsNotBusy))]
    private async Task GoToIconPresetAsync(MarketContentBlockCardIconPresets iconPresets)
    {
        try
        {
            IsBusy = true;
            await OpenUriAsync(iconPresets.MarketContentBlockUri);
        }
        catch (Exception e)
        {
            Alert(e);
        }
        finally
        {
            IsBusy = false;
        }
    }

    /// <summary>
    /// Re-runs the plan card refresh, which replaces the collection and resets
    /// HasMarketPlanItemCards only when the new one raises a change.
    /// </summary>
    [RelayCommand(CanExecute = nameof(IsNotBusy))]
    private void LoadMarketPlanCardViewData()
    {
        RefreshMarketPlanItemCardsQuery();
    }
    
    [RelayCommand(CanExecute = nameof(IsNotBusy))]
    private async Task GoToUri(MarketContentBlockUri marketContentBlockUri)
    {
        try
        {
            IsBusy = true;
            await OpenUriAsync(marketContentBlockUri);
        }
        catch (Exception e)
        {
            Alert(e);
        }
        finally
        {
            IsBusy = false;
        }
    }

    /// <summary>
    /// Setting the property to null notifies bindings and makes a second call a no-op.
    /// </summary>
    protected void DisposeMarketContentBlocks()
    {
        if (MarketContentBlocks != null)
        {
            MarketContentBlocks.Dispose();
            MarketContentBlocks = null;
        }
    }

    /// <summary>
    /// Reads the app state when each item is mapped and assumes user and market id are present, as
    /// checked by the refresh guard. Each model gets the plan and live services, OnError and the
    /// logger.
    /// </summary>
    private MarketContentBlockModel ToMarketContentBlockCard(IMarketContentBlockDataModel dataModel, int index) =>
        new(dataModel, appStateManager.AppState!.User!.Id, appStateManager.AppState.NavigationRoute.SelectedMarketId!.Value, _marketPlanService, _liveService, OnError, Logger);

    protected void DisposeMarketPlanItemCards()
    {
        if (MarketPlanItemCards != null)
        {
            MarketPlanItemCards.CollectionChanged -= MarketPlanItemCardsOnCollectionChanged;
            MarketPlanItemCards.Dispose();
            MarketPlanItemCards = null;
        }
    }

    /// <summary>
    /// Plan cards are released first, detaching their handler, then content blocks, and only then
    /// the base class.
    /// </summary>
    public override void Dispose()
    {
        DisposeMarketPlanItemCards();
        DisposeMarketContentBlocks();
        
        base.Dispose();
    }

    /// <summary>
    /// Every failure, including a null Uri, goes to OnError instead of being rethrown, so the Alert
    /// in each caller's catch never sees errors raised here.
    /// </summary>
    private async Task OpenUriAsync(MarketContentBlockUri marketContentBlockUri)
    {
        try
        {
            // Turns a missing Uri into an exception so it reaches OnError like any navigation
            // failure.
            if (marketContentBlockUri.Uri == null) throw new InvalidOperationException("The Uri property cannot be null.");
            await appNavigation.OpenUriAsync(marketContentBlockUri.Uri, marketContentBlockUri.NavigateInApp);
        }
        catch (Exception e)
        {
            OnError(this, e);
        }
    }
}
