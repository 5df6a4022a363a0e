/*
 * Keeps the exhibitor profile's tab header in step with the model's selected tab. Tab taps and
 * carousel swipes both write SelectedTabIndex, and RefreshTabIndicator then restyles the indicator
 * border under each tab.
 */
using OblaDor.Maui.Models;
using OblaDor.Maui.ViewModels;
using Microsoft.Maui.Controls;

namespace OblaDor.Maui.Views;

public partial class ExhibitorProfilePage : BaseContentPage<ExhibitorProfilePageModel>
{
    private void OnTabTapped(object sender, EventArgs e)
    {
        // Taps from views whose binding context is not an ExhibitorTab are ignored.
        if (sender is not View { BindingContext: ExhibitorTab tab })
        {
            return;
        }

        this.Model.SelectedTabIndex = this.Model.TabItems.IndexOf(tab);
    }

    private void OnSelectedTabIndexChanged(object? sender, EventArgs? e)
    {
        this.RefreshTabIndicator();
    }

    private void OnCarouselPositionChanged(object? sender, PositionChangedEventArgs e)
    {
        // Only writes the index when it differs, so an unchanged position does not reassign it.
        if (this.Model.SelectedTabIndex != e.CurrentPosition)
        {
            this.Model.SelectedTabIndex = e.CurrentPosition;
        }

        this.RefreshTabIndicator();
    }

    private void RefreshTabIndicator()
    {
        // A header without a tabs container has no indicators to update.
        if (this.GetHeaderControl<BackAndTitleAndLoadingWithTabsComponentView>().TabsContainer is null)
        {
            return;
        }

        foreach (View child in this.GetHeaderControl<BackAndTitleAndLoadingWithTabsComponentView>().TabsContainer.Children)
        {
            Border? indicator = child.FirstChildOfType<Border>();

            if (indicator is not null)
            {
                // A tab counts as selected when its binding context equals the model's
                // SelectedTab.
                bool isSelected = Equals(child.BindingContext, this.Model.SelectedTab);

                indicator.BackgroundColor = isSelected ? this.IndicatorColor : Colors.Transparent;
                indicator.IsVisible = isSelected;
            }
        }

        // Measures are invalidated so the layout is recalculated after indicator visibility
        // changes.
        this.GetHeaderControl<BackAndTitleAndLoadingWithTabsComponentView>().InvalidateMeasure();
        this.GetHeaderControl<BackAndTitleAndLoadingWithTabsComponentView>().TabsContainer.InvalidateMeasure();
    }
}
