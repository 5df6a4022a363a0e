using System.ComponentModel;
using OblaDor.Maui.Application.Collections;
using OblaDor.Maui.Application.Enums;
using OblaDor.Maui.Application.Models;
using OblaDor.Maui.ViewModels;

namespace OblaDor.Maui.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class MarketSearchTabPage : BaseMarketTabContentPage<MarketSearchTabViewModel> {
    #region Construction Methods

    /// <summary>
    /// Keeps the search bar and the view model in step: typing applies the query, leaving the
    /// search bar re-applies the view model's text, the cancel button runs CancelSearchCommand, and
    /// the search bar takes the applied query and focus when a search starts.
    /// </summary>
    private void WireSearchBarHandlers() {
        BindingContextChanged += HandleBindingContextChanged;
        ExhibitorsSearchBar.TextChanged += HandleSearchBarTextChanged;
        ExhibitorsSearchBar.Unfocused   += HandleSearchBarUnfocused;
        CancelSearchButton.Clicked      += HandleSearchBarCancelled;

        // The view model was set by the base constructor, before this subscription, so the
        // handler runs once for it here.
        HandleBindingContextChanged(this, EventArgs.Empty);

        return;

        void HandleBindingContextChanged(object? sender, EventArgs e) {
            if (BindingContext is not MarketSearchTabViewModel viewModel) return;

            viewModel.PropertyChanged += HandleViewModelPropertyChanged;

            return;

            async void HandleViewModelPropertyChanged(object? sender, PropertyChangedEventArgs e) {
                try {
                    switch (e.PropertyName) {
                        case nameof(MarketSearchTabViewModel.IsSearchFilterVisible):
                        case nameof(MarketSearchTabViewModel.SelectedTab):
                        case nameof(MarketSearchTabViewModel.Searching): {
                            // The text is synced and focus given only while the filter panel is
                            // hidden and either a search is running or the search tab is selected.
                            if (!viewModel.IsSearchFilterVisible &&
                                (viewModel.Searching || viewModel.SelectedTab == TabType.Search)) {
                                // Set the current SearchBar text to the applied search query
                                ExhibitorsSearchBar.Text = viewModel.AppliedSearchQuery;

                                // Show the keyboard
                                ExhibitorsSearchBar.Focus();
                            }

                            break;
                        }
                    }
                } catch (Exception ex) {
                    // Nothing awaits an async void handler, so errors are passed to the view model
                    // here.
                    await viewModel.HandleException(ex);
                }
            }
        }

        async void HandleSearchBarUnfocused(object? sender, FocusEventArgs e) {
            try {
                if (BindingContext is not MarketSearchTabViewModel viewModel) return;

                // Hide the keyboard
                ExhibitorsSearchBar.Unfocus();
                // Focus is moved to the grid so it does not stay on the search bar.
                mainGrid.Focus();

                // Force the binding re-evaluation by setting the Text to null and back
                ExhibitorsSearchBar.Text = default;
                // The pause lets the null text take effect before the text is set again.
                await Task.Delay(TimeSpan.FromMilliseconds(10));
                ExhibitorsSearchBar.Text = viewModel.SearchBarText;

                viewModel.ApplySearchQueryCommand.Execute(null);
            } catch (Exception ex) {
                await HandleException(ex);
            }
        }

        async void HandleSearchBarTextChanged(object? sender, TextChangedEventArgs e) {
            try {
                if (BindingContext is not MarketSearchTabViewModel viewModel) return;

                // Every keystroke copies the text into the view model and applies it straight
                // away.
                viewModel.SearchBarText = e.NewTextValue;
            
                viewModel.ApplySearchQueryCommand.Execute(null);
            } catch (Exception ex) {
                await HandleException(ex);
            }
        }

        async void HandleSearchBarCancelled(object? sender, EventArgs e) {
            try {
                // Execute the CancelSearchCommand when a search is cancelled (the Cancel button is pressed)
                if ((BindingContext is MarketSearchTabViewModel viewModel) &&
                    (viewModel.CancelSearchCommand.CanExecute(null))) viewModel.CancelSearchCommand.Execute(null);
            } catch (Exception ex) {
                await HandleException(ex);
            }
        }
    }

    #endregion
}
