/*
 * Shows the brands of one exhibitor and lets the user add or remove each brand from their market
 * plan. The constructor reads the exhibitor id and name from the current navigation route
 * parameters. Each appearance and each market change rebuilds the brand list as a live collection,
 * dropping the previous one first. A collection-changed handler keeps the displayed count in step
 * with that list. Dispose releases the current collection.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using OblaDor.Maui.Application.Interfaces.Collections;
using OblaDor.Maui.Application.Interfaces.Data;
using OblaDor.Maui.Application.Common;
using OblaDor.Maui.Core.Services;
using OblaDor.Maui.Models;
using OblaDor.Maui.Application.Interfaces.Services;
using OblaDor.Maui.Interfaces;
using OblaDor.Maui.Extensions;

namespace OblaDor.Maui.ViewModels;

public partial class ExploreLinesViewModel : BaseMarketPageModel, ITransientViewModel
{
    private readonly IBrandService _brandService;
    private readonly IMarketPlanService _marketPlanService;

    /// <summary>
    /// Replaced on every refresh and null between the dispose and rebuild steps, or when there is
    /// no user or selected market.
    /// </summary>
    [ObservableProperty]
    private IObservableDisposableCollection<BrandCard>? brands;
    [ObservableProperty]
    private string brandCount;
    [ObservableProperty]
    private string? exhibitorName;
    [ObservableProperty]
    private string? exhibitorId;

    public ExploreLinesViewModel(
        IBrandService brandService,
        ILogger<ExploreLinesViewModel> logger,
        IDataSourceManager dataSourceManager,
        IAlertService alertService,
        IAppStateManager appStateManager,
        IAppNavigation appNavigation,
        ILiveService liveService,
        IMarketService marketService,
        IExceptionHandlerService exceptionHandlerService,
        IMarketPlanService marketPlanService,
        ISyncService syncService) : base(logger, dataSourceManager, alertService, appStateManager, appNavigation, liveService, marketService, exceptionHandlerService, syncService)
    {
        this._brandService = brandService;
        this._marketPlanService = marketPlanService;
        // The "as" cast yields null when the parameter value is not a string.
        this.ExhibitorId = ((IDictionary<string, object>)appStateManager.AppState.NavigationRoute.RouteParameters)["ExhibitorId"] as string;
        // For example "Acme" becomes "Acme's"; a null name still yields just "'s", since string
        // concatenation treats null as empty.
        this.ExhibitorName = (((IDictionary<string, object>)appStateManager.AppState.NavigationRoute.RouteParameters)["ExhibitorName"] as string) + "'s";
        // Brands has not been built yet at this point, so this gives "0" until the first refresh
        // fills the list.
        this.BrandCount = this.Brands is not null ? this.Brands.Count.ToString() : "0";
    }

    /// <summary>
    /// The RelayCommand attribute generates an AddBrandToPlanCommand property that the view binds
    /// to, passing the tapped card as the parameter.
    /// </summary>
    [RelayCommand]
    private void AddBrandToPlan(BrandCard brandCard)
    {
        AddBrandToPlanAccepted(brandCard);
    }

    [RelayCommand]
    private void RemoveBrandFromPlan(BrandCard brandCard)
    {
        RemoveBrandFromPlanAccepted(brandCard);
    }

    [RelayCommand]
    private void NavigateBack()
    {
        this.appNavigation.Pop();
    }
    
    protected override void OnMarketIdChanged()
    {
        base.OnMarketIdChanged();
        // The list depends on the market, so it is rebuilt whenever the market id changes.
        RefreshBrands();
    }
    
    public override async Task OnAppearing(bool firstAppearing)
    {
        await base.OnAppearing(firstAppearing);
        // Rebuilding on every appearance, not just the first, keeps the list current after
        // returning from other pages.
        RefreshBrands();
    }

    private void AddBrandToPlanAccepted(BrandCard brandCard)
    {
        try
        {
            // The null-forgiving User access throws inside the try if no user is set, and that
            // exception goes through the same handler and alert as service errors.
            this._marketPlanService.AddBrandToMarketPlan(this.appStateManager.AppState.User!.Id, brandCard.MarketId, brandCard.BrandId);
            // Logging runs only when the add call returned without throwing.
            this.Logger.LogBrandAddedToPlan(this.appStateManager.AppState.User.Id, brandCard.MarketId, brandCard.ExhibitorId, brandCard.BrandId);
        }
        catch (Exception e)
        {
            this.exceptionHandlerService.HandleThrownException(e);
            this.Alert(e);
        }
    }

    private void RemoveBrandFromPlanAccepted(BrandCard brandCard)
    {
        try
        {
            this._marketPlanService.RemoveBrandFromMarketPlan(this.appStateManager.AppState.User!.Id, brandCard.MarketId, brandCard.BrandId);
        }
        catch (Exception e)
        {
            this.exceptionHandlerService.HandleThrownException(e);
            this.Alert(e);
        }
    }
    
    /// <summary>
    /// The old collection is always disposed before the user and market checks, so a failed check
    /// leaves Brands null and BrandCount at its last value.
    /// </summary>
    private void RefreshBrands()
    {
        try
        {
            this.IsBusy = true;
            this.DisposeBrandsCollection();

            if (this.appStateManager.AppState.User is not null)
            {
                if (this.appStateManager.AppState.NavigationRoute.SelectedMarketId is not null)
                {
                    // Each data model is mapped through ToBrandCard, and errors raised by the live
                    // collection go to OnError.
                    this.Brands = this._liveService.CreateLiveCollection<IBrandDetailDataModel, BrandCard>(
                        results: this._brandService.GetBrandsForExhibitor(
                            profileId: this.appStateManager.AppState.User.Id, 
                            exhibitorId: this.ExhibitorId), 
                        this.Logger, 
                        this.ToBrandCard,
                        this.OnError);
                    // Without this subscription BrandCount would stay at its previous value as
                    // items arrive.
                    this.Brands.CollectionChanged += this.BrandCardsOnCollectionChanged;
                }
            }
        }
        catch (Exception e)
        {
            this.Alert(e);
        }
        finally
        {
            this.IsBusy = false;
        }
    }

    private BrandCard ToBrandCard(IBrandDetailDataModel dataModel, int index)
    {
        // The index argument is not used; each card is built from the data model alone.
        return new BrandCard(dataModel);
    }
    
    private void BrandCardsOnCollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        this.BrandCount = this.Brands is not null ? this.Brands.Count.ToString() : "0";
        this.Logger.LogCollectionChanged(e);
    }

    private void DisposeBrandsCollection()
    {
        if (this.Brands is not null)
        {
            // Unsubscribing before disposal stops the old collection from calling into this view
            // model.
            this.Brands.CollectionChanged -= this.BrandCardsOnCollectionChanged;
        }
        ((IDisposable?)this.Brands)?.Dispose();
        this.Brands = null;
    }

    public override void Dispose()
    {
        base.Dispose();
        // The base class is disposed first, then the collection and its handler are released.
        this.DisposeBrandsCollection();
    }
}
