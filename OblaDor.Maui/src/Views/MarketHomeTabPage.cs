/*
 * A tab page lists market plan item cards in a CollectionView bound to its view model and reacts
 * to messages from the messaging center. Three subscriptions set up in the constructor handle
 * highlighting a card by item id, applying a map filter, and highlighting a tapped card. A filter
 * message clears the list and calls Initialize with a reload flag, which sends the load through
 * the view model's LoadMarketPlanCardViewDataCommand. Initialize decides whether to load from the
 * access check, the static first-run flag, the existing cards and the filter lists.
 */
using System.Collections.Specialized;
using System.Text.Json;
using OblaDor.Maui.Models;
using OblaDor.Maui.Application.Interfaces.Collections;
using OblaDor.Maui.Core.Extensions;
using OblaDor.Maui.ViewModels;
using OblaDor.Maui.ViewsPartial;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Controls.Shapes;

namespace OblaDor.Maui.Views;

[Microsoft.Maui.Controls.Xaml.XamlCompilation(Microsoft.Maui.Controls.Xaml.XamlCompilationOptions.Compile)]
public partial class MarketHomeTabPage : BaseMarketTabContentPage<MarketHomeTabViewModel>
{
   private static bool _contentSizesHavebennSet;

   /// <summary>
   /// Static, so it is shared by every instance of this page: only the first Initialize that gets
   /// past the early returns, on any instance, takes the first-run branch.
   /// </summary>
   private static bool _runOnce = true;

   private ILogger<MarketHomeTabPage> _logger;

   /// <summary>
   /// True only while ResetCollectionViewAndLoadCards runs Initialize, so that Initialize skips its
   /// keep-existing-cards return and reaches the reload branch.
   /// </summary>
   private bool _reloadRequested;

   public MarketHomeTabPage(MarketHomeTabViewModel viewModel, IMarketViewHeader marketViewHeader,
      ILogger<MarketHomeTabPage> logger) : base(viewModel, marketViewHeader)
   {
      _logger = logger;
      InitializeComponent();

      // Each time the binding context changes, a handler goes onto the new view model's card
      // collection so that any add, remove or reset stops the pull-to-refresh indicator.
      BindingContextChanged += (sender,
         _) =>
      {
         var page = ( (MarketHomeTabPage)sender )!;
         var viewModel = (MarketHomeTabViewModel)page.BindingContext;

         viewModel.MarketPlanItemCards.CollectionChanged += new NotifyCollectionChangedEventHandler(
            (
               _,
               _
            ) =>
            {
               CvMarketHomeTab.IsRefreshing = false;
            });
      };

      Loaded += (_,
                 _) =>
      {
         // The view model is passed as its own command parameter, as with every command this page
         // runs.
         ViewModel.LoadDataCommand.Execute(ViewModel);
      };

      CvMarketHomeTab.RemainingItemsThreshold = 10;

      MessagingCenter.Subscribe(MarketHomeTabViewModel.MessageSelectHighlight,
         (sender,
          message) =>
         {
            // The snapshot from ToList lets the matched and unmatched passes below read the same
            // set of cards.
            var cards = sender.MarketPlanItemCards.ToList();

            var markedCards =
               cards.Where(marketPlanItemCard => marketPlanItemCard.MarketPlanItem!.Id == message.Id);

            foreach (var markedCard in markedCards)
            {
               // SingleOrDefault looks for the realized MarketPlanCardView bound to this card among
               // the view's visual children; cards without a realized view are skipped.
               var gridContainer = CvMarketHomeTab.FindVisualChildren<MarketPlanCardView>()
                  .SingleOrDefault(child => ( child is MarketPlanCardView view && view.BindingContext == markedCard ));

               if (gridContainer == null)
               {
                  continue;
               }

               // Matching cards get a two-stop diagonal gradient stroke, the same brush the
               // tapped-card highlight below uses.
               gridContainer.Stroke = new LinearGradientBrush(new GradientStopCollection
               {
                  new GradientStop(Color.FromArgb("#FED4F2"),
                     0),
                  new GradientStop(Microsoft.Maui.Graphics.Color.FromArgb("#FFF3D3"),
                     1),
               }, new Point(0.2,
                  0),
                  new Point(0,
                     1));
            }

            var unmarkedCards =
               cards.Where(marketPlanItemCard => marketPlanItemCard.MarketPlanItem!.Id != message.Id);

            foreach (var unmarkedCard in unmarkedCards)
            {
               // More than one realized view bound to the same card would make SingleOrDefault
               // throw here.
               var gridContainer = CvMarketHomeTab.FindVisualChildren<MarketPlanCardView>()
                  .SingleOrDefault(child => ( child is MarketPlanCardView view && view.BindingContext == unmarkedCard ));

               if (gridContainer == null)
               {
                  continue;
               }

               // Unmatched cards go back to the stroke from the WhiteCardRounded app resource; if
               // that resource is missing or not a Style, their stroke is left as it is.
               if (Microsoft.Maui.Controls.Application.Current?.Resources.TryGetValue("WhiteCardRounded", out var resource) == true
                   && resource is Style style)
               {
                  // The style's Border stroke must be a LinearGradientBrush, or this cast throws.
                  var brush = (LinearGradientBrush)style.GetPropertyValue<Border>(Border.StrokeProperty);
                  gridContainer.Stroke = brush;
               }
            }
         });

      MessagingCenter.Subscribe(MarketHomeTabViewModel.MessageFilterApplied,
         (_,
          message) =>
         {
            // The filter is only kept when the message carries a map id. Otherwise the filter is
            // cleared, and either way the list is reset and reloaded.
            if (message.MapId.HasValue)
            {
               // An existing filter object is updated in place rather than replaced.
               if (ViewModel.MapFilter != null)
               {
                  ViewModel.MapFilter.MarketZoneIds = message.MarketZoneIdList;
                  ViewModel.MapFilter.MarketCategoryIds = message.MarketPlanCategoryIdList;
               }
               else
               {
                  ViewModel.MapFilter = new MarketHomeMapFilter
                  {
                     MarketZoneIds = message.MarketZoneIdList, MarketCategoryIds = message.MarketPlanCategoryIdList,
                  };
               }
            }
            else
            {
               ViewModel.MapFilter = null;
            }

            ResetCollectionViewAndLoadCards();
         });

      MessagingCenter.Subscribe(MarketPlanCardView.MessageSelectedCardHighlight,
         (_,
          message) =>
         {
            // Every card model is deselected first, so the only selection left is the border
            // marked at the end of this handler.
            foreach (var item in ViewModel.MarketPlanItemCards)
            {
               item.IsSelected = false;
            }

            // The item index scrolled to is the message index minus one.
            CvMarketHomeTab.ScrollTo(message.Index - 1);

            // The previously highlighted border gets the WhiteCardRounded stroke back before the
            // new border is highlighted, so the two are not highlighted together.
            if (Microsoft.Maui.Controls.Application.Current?.Resources.TryGetValue("WhiteCardRounded", out var resource) == true
                && resource is Style style)
            {
               var brush = (LinearGradientBrush)style.GetPropertyValue<Border>(Border.StrokeProperty);
               message.BorderToResetHighlight.Stroke = brush;
            }

            message.BorderToHighlight.Stroke = new LinearGradientBrush(new GradientStopCollection
            {
               new GradientStop(Color.FromArgb("#FED4F2"),
                  0),
               new GradientStop(Microsoft.Maui.Graphics.Color.FromArgb("#FFF3D3"),
                  1),
            }, new Point(0.2,
               0),
               new Point(0,
                  1));

            message.BorderToHighlight.IsSelected = true;
         });
   }

   /// <summary>
   /// Properties bound by bare name resolve against each item, a MarketContentBlockModel. Paths
   /// starting with ViewModel use the page as their source, so every card shares the page view
   /// model's cards, flags and commands.
   /// </summary>
   private DataTemplate CreateContentBlockCardTemplate()
   {
      return new DataTemplate(() =>
      {
         // The 7-unit left padding is the only padding set on the card.
         var cardView = new MarketPlanCardView
         {
            Padding = new Thickness(7,
               0,
               0,
               0),
         };

         cardView.SetBinding(MarketPlanCardView.HeaderProperty,
            nameof(MarketContentBlockModel.Header));
         cardView.SetBinding(MarketPlanCardView.UriTextProperty,
            nameof(MarketContentBlockModel.UriText));
         cardView.SetBinding(MarketPlanCardView.HasItemsProperty,
            new Binding("ViewModel.HasMarketPlanItemCards", source: this));
         cardView.SetBinding(MarketPlanCardView.LoadDataCommandProperty,
            new Binding("ViewModel.LoadMarketPlanCardViewDataCommand", source: this));
         cardView.SetBinding(MarketPlanCardView.CtaCommandProperty,
            new Binding("ViewModel.GoToUriCommand", source: this));
         cardView.SetBinding(MarketPlanCardView.CtaCommandParameterProperty,
            nameof(MarketContentBlockModel.MarketContentBlockUri));
         cardView.SetBinding(MarketPlanCardView.MarketPlanItemCardsProperty,
            new Binding("ViewModel.MarketPlanItemCards", source: this));
         cardView.SetBinding(MarketPlanCardView.TappedMarketPlanItemCardCommandProperty,
            new Binding("ViewModel.GoToExhibitorCommand", source: this));

         return cardView;
      });
   }

   private void ResetCollectionViewAndLoadCards()
   {
      // Clearing ItemsSource detaches the list; Initialize binds it again to the view model's
      // collection.
      CvMarketHomeTab.ItemsSource = null;

      if (!String.IsNullOrEmpty(ViewModel.MapFilter?.MarketZoneIds))
      {
         _logger.LogInformation($"{nameof(MarketHomeTabPage)} MapFilter: {JsonSerializer.Serialize(ViewModel.MapFilter)}");
      }

      // With no filter these become null, so zone and category lists from an earlier filter are
      // cleared before the reload.
      ViewModel.MarketFilterZoneIdList = ViewModel.MapFilter?.MarketZoneIds;
      ViewModel.MarketPlanCategoryIdList = ViewModel.MapFilter?.MarketCategoryIds;
      _reloadRequested = true;

      Initialize(ViewModel.MapId,
         ViewModel.TenancyName,
         ViewModel.LanguageId,
         ViewModel.MapFilter?.MarketZoneIds,
         ViewModel.MapFilter?.MarketCategoryIds);

      // The flag is reset as soon as Initialize returns.
      _reloadRequested = false;
   }

   /// <summary>
   /// Called with the map, tenancy and language ids, plus optional comma-style id lists as strings.
   /// Null or empty lists leave the view model's current lists unchanged.
   /// </summary>
   public override void Initialize(
      int? mapId,
      string tenancyName,
      int languageId,
      string marketZoneIds = null,
      string marketPlanCategoryIds = null)
   {
      ViewModel.MapId = mapId;
      ViewModel.TenancyName = tenancyName;
      ViewModel.LanguageId = languageId;

      // The collection is bound before any early return, so the list still shows when access is
      // denied or nothing is reloaded.
      CvMarketHomeTab.ItemsSource = ViewModel.MarketPlanItemCards;

      // In MAUI, a threshold of -1 turns off the remaining-items event; this puts back the value
      // of 10 that the constructor set.
      if (CvMarketHomeTab.RemainingItemsThreshold == -1)
      {
         CvMarketHomeTab.RemainingItemsThreshold = 10;
      }

      // With no access reported by this collection check, nothing is loaded, whatever the filters
      // are.
      if (ViewModel.MarketPlanItemCards.HasAmProAccess() == false)
      {
         _logger.LogInformation($"{nameof(MarketHomeTabPage)} HasAmProAccess false");

         return;
      }

      // Unless a reload was requested, if cards already exist and no zone filter is set, the
      // current list is kept and nothing is reloaded. A category-only filter also takes this path.
      if (!_reloadRequested
          && ViewModel.HasMarketPlanItemCards
          && (ViewModel.MapFilter == null || String.IsNullOrEmpty(ViewModel.MapFilter?.MarketZoneIds)))
      {
         _logger.LogInformation($"{nameof(MarketHomeTabPage)} MarketPlanItemCards loaded");

         return;
      }

      if (String.IsNullOrEmpty(marketZoneIds) == false)
      {
         _logger.LogInformation($"{nameof(MarketHomeTabPage)} marketZoneIds on initialize : {marketZoneIds}");

         ViewModel.MarketFilterZoneIdList = marketZoneIds;
      }

      if (String.IsNullOrEmpty(marketPlanCategoryIds) == false)
      {
         _logger.LogInformation($"{nameof(MarketHomeTabPage)} marketPlanCategoryIds on initialize : {marketPlanCategoryIds}");

         ViewModel.MarketPlanCategoryIdList = marketPlanCategoryIds;
      }

      // Only one of these branches runs. After the first call, a reload needs a requested reload,
      // a zone or category list, or an empty card list.
      if (_runOnce)
      {
         _logger.LogInformation($"{nameof(MarketHomeTabPage)} Loaded with no Filters");

         ViewModel.LoadMarketPlanCardViewDataCommand
            .Execute(ViewModel);
         _runOnce = false;
      }
      else if (_reloadRequested
               || String.IsNullOrEmpty(ViewModel.MarketFilterZoneIdList) == false
               || String.IsNullOrEmpty(ViewModel.MarketPlanCategoryIdList) == false)
      {
         _logger
            .LogInformation($"{nameof(MarketHomeTabPage)} Loaded with Filters Initialization ({ViewModel.MarketFilterZoneIdList} or  {ViewModel.MarketPlanCategoryIdList})");

         ViewModel.LoadMarketPlanCardViewDataCommand
            .Execute(ViewModel);
      }
      else if (ViewModel.MarketPlanItemCards.Any() == false)
      {
         _logger
            .LogInformation($"{nameof(MarketHomeTabPage)} No Results MarketPlanItemCards");

         ViewModel.LoadMarketPlanCardViewDataCommand
            .Execute(ViewModel);
      }
   }
}
