/*
 * Code-behind for a market search tab that shows a brand card list with a vertical letter strip
 * beside it, and that handles the search bar. Each change to the view model's QuickScrollItems
 * rebuilds the strip in BuildQuickScrollGrid with one fixed-height row per item. Size changes
 * recompute row heights in UpdateQuickScrollItemHeight, and both paths end in
 * CenterQuickScrollIfNeeded, which centers the strip when its rows fit in the parent. A press or
 * drag on the strip maps the touch height to an item and scrolls the card list to that item's
 * card. _quickScrollLastIndex is shared so that each letter scrolls only once per drag.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using OblaDor.Maui.Application.Collections;
using OblaDor.Maui.Application.Enums;
using OblaDor.Maui.Interfaces;
using OblaDor.Maui.Models;
using OblaDor.Maui.ViewModels;
using CommunityToolkit.Maui.Core.Platform;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Controls;

namespace OblaDor.Maui.Views;

public partial class MarketSearchTabPage : BaseMarketTabContentPage<MarketSearchTabViewModel>
{
    /// <summary>
    /// Upper limit on a row's height; rows shrink below it when many letters must fit, e.g. 600 /
    /// 26 ≈ 23.1 is capped to 22, while 300 / 26 ≈ 11.5 is kept.
    /// </summary>
    private const double MaxQuickScrollItemHeight = 22;
    /// <summary>
    /// Used when no positive height is known yet, such as before the first layout pass.
    /// </summary>
    private const double FallbackQuickScrollHeight = 22;

    private readonly ILogger<MarketSearchTabPage> _logger;
    private readonly Core.Services.IExceptionHandlerService _exceptionHandlerService;
    /// <summary>
    /// Index of the last letter that caused a scroll; -1 means none, so the next touch always
    /// scrolls.
    /// </summary>
    private int _quickScrollLastIndex = -1;

    public MarketSearchTabPage(
        MarketSearchTabViewModel marketSearchTabViewModel,
        IAppNavigation appNavigation,
        Core.Services.IExceptionHandlerService exceptionHandlerService,
        ILogger<MarketSearchTabPage> logger)
        : base(marketSearchTabViewModel, appNavigation, exceptionHandlerService, logger)
    {
        InitializeComponent();
        // The brand cards are built in code (CreateBrandCardTemplate); the XAML only places the list.
        brandCardsCollectionView.ItemTemplate = CreateBrandCardTemplate();
        _logger = logger;
        _exceptionHandlerService = exceptionHandlerService;
        ViewModel.QuickScrollItems.CollectionChanged += QuickScrollItems_CollectionChanged;
        QuickScrollGrid.SizeChanged += QuickScrollGrid_SizeChanged;
        WireSearchBarHandlers();
    }

    #region QuickScroll

    private void QuickScrollItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        // Rebuild the grid when quick scroll items change so the number of rows stays in sync.
        BuildQuickScrollGrid();
    }

    private void QuickScrollGrid_SizeChanged(object sender, EventArgs e)
    {
        // Recalculate item height when the grid is laid out
        UpdateQuickScrollItemHeight();
    }

    private void CenterQuickScrollIfNeeded()
    {
        if (ViewModel is null)
        {
            return;
        }

        // The parent's height is read because this method may itself have set a smaller
        // HeightRequest on the grid; the grid's own height is used when the parent is not a
        // VisualElement.
        double availableHeight = (QuickScrollGrid.Parent as VisualElement)?.Height ?? QuickScrollGrid.Height;

        if (availableHeight <= 0)
        {
            return;
        }

        double totalHeight = ViewModel.QuickScrollItems.Count * ViewModel.QuickScrollItemHeight;

        // Example: 10 items at 22 = 220 inside a 600-high parent gives a 220-high strip centered
        // vertically; a list that fills or overflows the space clears the request (-1) and fills
        // the parent.
        if (totalHeight > 0 && totalHeight < availableHeight)
        {
            QuickScrollGrid.HeightRequest = totalHeight;
            QuickScrollGrid.VerticalOptions = LayoutOptions.Center;
        }
        else
        {
            QuickScrollGrid.HeightRequest = -1;
            QuickScrollGrid.VerticalOptions = LayoutOptions.Fill;
        }
    }

    private void UpdateQuickScrollItemHeight()
    {
        if (ViewModel is null)
        {
            return;
        }

        int itemCount = ViewModel.QuickScrollItems.Count;

        if (itemCount == 0)
        {
            return;
        }

        // Unlike BuildQuickScrollGrid, this ignores the parent and falls back to the page height.
        double availableHeight = QuickScrollGrid.Height > 0 ? QuickScrollGrid.Height : Height;

        if (availableHeight <= 0)
        {
            // Only the view model value changes here; existing rows keep their previous height.
            ViewModel.QuickScrollItemHeight = FallbackQuickScrollHeight;

            return;
        }

        double desiredHeight = availableHeight / itemCount;
        double adjustedHeight = Math.Min(MaxQuickScrollItemHeight, desiredHeight);

        if (adjustedHeight <= 0)
        {
            adjustedHeight = FallbackQuickScrollHeight;
        }

        ViewModel.QuickScrollItemHeight = adjustedHeight;
        // Existing rows and labels are resized in place instead of being rebuilt.
        ApplyQuickScrollRowHeights(adjustedHeight);
        CenterQuickScrollIfNeeded();
    }

    private void ApplyQuickScrollRowHeights(double itemHeight)
    {
        for (int i = 0; i < QuickScrollGrid.RowDefinitions.Count; i++)
        {
            QuickScrollGrid.RowDefinitions[i].Height = new GridLength(itemHeight, GridUnitType.Absolute);
        }

        foreach (var child in QuickScrollGrid.Children)
        {
            // Only Border elements with a Label inside are resized, which is the shape
            // BuildQuickScrollGrid creates.
            if (child is Border border && border.Content is Label label)
            {
                border.HeightRequest = itemHeight;
                label.HeightRequest = itemHeight;
                label.VerticalOptions = LayoutOptions.Center;
            }
        }
    }

    private void BuildQuickScrollGrid()
    {
        if (ViewModel is null)
        {
            return;
        }

        BetterObservableCollection<QuickScrollItem> items = ViewModel.QuickScrollItems;

        // Rows and children are both cleared so that no row from the old list remains.
        QuickScrollGrid.RowDefinitions.Clear();
        QuickScrollGrid.Children.Clear();

        // The parent's height is preferred because this grid may have been shrunk for a shorter list.
        double parentHeight = (QuickScrollGrid.Parent as VisualElement)?.Height ?? 0;
        // Preference order is parent height, then grid height, then page height.
        double availableHeight = parentHeight > 0 ? parentHeight : QuickScrollGrid.Height > 0 ? QuickScrollGrid.Height : Height;

        // An empty list or an unknown size falls back to the maximum row height.
        double desiredItemHeight = items.Count > 0 && availableHeight > 0
            ? availableHeight / items.Count
            : MaxQuickScrollItemHeight;

        double itemHeight = Math.Min(MaxQuickScrollItemHeight, desiredItemHeight > 0 ? desiredItemHeight : FallbackQuickScrollHeight);

        ViewModel.QuickScrollItemHeight = itemHeight;
        // After a rebuild the old index may point at a different letter.
        _quickScrollLastIndex = -1; // Reset last index when grid is rebuilt

        int rowIndex = 0;

        // Falls back to black when the "Blackish" resource is not a Color or no Application is
        // current.
        Color blackColor = Microsoft.Maui.Controls.Application.Current?.Resources["Blackish"] as Color ?? Colors.Black;

        foreach (var item in items)
        {
            QuickScrollGrid.RowDefinitions.Add(new RowDefinition
            {
                Height = new GridLength(itemHeight, GridUnitType.Absolute)
            });

            var border = new Border
            {
                BackgroundColor = Colors.Transparent,
                StrokeThickness = 0,
                Padding = new Thickness(0),
                HeightRequest = itemHeight,
            };

            var label = new Label
            {
                Text = item.FirstCharacter.ToString(),
                FontFamily = "CentraSelvelix-Bold",
                FontSize = 12,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Fill,
                HeightRequest = itemHeight,
                TextColor = blackColor
            };

            border.Content = label;

            // Row i holds item i, which HandleQuickScrollDrag relies on when it turns a touch
            // height into an index.
            Grid.SetRow(border, rowIndex++);
            QuickScrollGrid.Children.Add(border);
        }

        CenterQuickScrollIfNeeded();
    }

    #endregion QuickScroll

    #region Events

    private void ExhibitorsSearchBar_Focused(object sender, FocusEventArgs e)
    {
        // The flag is set first, then the filter button visibility is refreshed.
        ViewModel.Searching = true;
        ViewModel.SetFilterButtonVisibility();
    }

    private void CancelSearch_Clicked(object sender, EventArgs e)
    {
        ExhibitorsSearchBar.Unfocus();
        ExhibitorsSearchBar.HideKeyboardAsync();

        // Cancel clears the query, while the search button below leaves the text in place.
        ExhibitorsSearchBar.Text = string.Empty;

        ViewModel.Searching = false;
        ViewModel.SetFilterButtonVisibility();
    }

    private void ExhibitorsSearchBar_SearchButtonPressed(object sender, EventArgs e)
    {
        ExhibitorsSearchBar.Unfocus();
        ExhibitorsSearchBar.HideKeyboardAsync();

        // Leaves search mode but keeps the entered text.
        ViewModel.Searching = false;
        ViewModel.SetFilterButtonVisibility();
    }

    private void OnQuickScrollTouchAction(object sender, TouchEventArgs e)
    {
        switch (e.Type)
        {
            case TouchActionType.Pressed:
            case TouchActionType.Moved:
                HandleQuickScrollDrag(e.Location);
                break;

            case TouchActionType.Released:
            case TouchActionType.Cancelled:
                // The reset lets the next press on the same letter scroll and vibrate again.
                _quickScrollLastIndex = -1;
                break;
        }
    }

    private void HandleQuickScrollDrag(Point location)
    {
        if (QuickScrollGrid is null || ViewModel.QuickScrollItems.Count == 0)
        {
            return;
        }

        // Subtracting the grid's Y treats the touch location as lying in the grid's parent's
        // coordinates.
        double yInGrid = location.Y - QuickScrollGrid.Y;
        double itemHeight = ViewModel.QuickScrollItemHeight <= 0 ? FallbackQuickScrollHeight : ViewModel.QuickScrollItemHeight;

        if (yInGrid < 0 || yInGrid > QuickScrollGrid.Height)
        {
            return;
        }

        // Truncation picks the row, e.g. y 50 with 22-high rows gives index 2, the third letter.
        int index = (int)(yInGrid / itemHeight);
        if (index < 0 || index >= ViewModel.QuickScrollItems.Count)
        {
            return;
        }

        if (index != _quickScrollLastIndex)
        {
            _quickScrollLastIndex = index;

            QuickScrollItem item = ViewModel.QuickScrollItems[index];

            var brandCards = ViewModel.BrandCards;
            // item.Index is a position in BrandCards, not in QuickScrollItems, so the letter jumps
            // to its first matching card.
            BrandCard brandCard = brandCards[item.Index];

            // Without animation, a fast drag jumps straight to each card.
            brandCardsCollectionView.ScrollTo(brandCard, group: -1, position: ScrollToPosition.Start, animate: false);

            // One haptic click for each new letter reached.
            HapticFeedback.Perform(HapticFeedbackType.Click);
        }
    }
    #endregion Events
}
