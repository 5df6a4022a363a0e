using System.ComponentModel;
using OblaDor.Maui.Application.Collections;
using OblaDor.Maui.Application.Enums;
using OblaDor.Maui.Application.Models;
using OblaDor.Maui.ViewModels;

namespace OblaDor.Maui.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class MarketSearchTabPage : BaseMarketTabContentPage<MarketSearchTabViewModel> {
    #region Construction Methods

    public MarketSearchTabPage() {
        InitializeComponent();

        BindingContextChanged += HandleBindingContextChanged;
        SearchBarTextChanged  += HandleSearchBarTextChanged;
        SearchBarUnfocused    += HandleSearchBarUnfocused;
        SearchBarCancelled    += HandleSearchBarCancelled;

        return;

        void HandleBindingContextChanged(object? sender, EventArgs e) {
            if (BindingContext is not MarketSearchTabViewModel viewModel) return;

            viewModel.PropertyChanged += HandleViewModelPropertyChanged;

            return;

            async void HandleViewModelPropertyChanged(object? sender, PropertyChangedEventArgs e) {
                try {
                    switch (e.PropertyName) {
                        case nameof(MarketSearchTabViewModel.Filters)
                              or nameof(MarketSearchTabViewModel.FilterCount):
                            // Force the binding re-evaluation by setting the Filters to null and back
                            filterTabView.Filters = default;

                            // The short delay lets the view take the null value before the same
                            // Filters instance is assigned again, so the filter bar rebuilds even
                            // when the reference has not changed.
                            await Task.Delay(TimeSpan.FromMilliseconds(10));

                            filterTabView.Filters = viewModel.Filters;
                            break;
                        case nameof(MarketSearchTabViewModel.IsSearchFilterVisible):
                        case nameof(MarketSearchTabViewModel.SelectedTab):
                        case nameof(MarketSearchTabViewModel.Searching): {
                            // The text is synced and focus given only while the filter panel is
                            // hidden and either a search is running or the search tab is selected.
                            if (!viewModel.IsSearchFilterVisible &&
                                (viewModel.Searching || viewModel.SelectedTab == TabType.Search)) {
                                // Set the current SearchBar text to the applied search query
                                searchBar.Text = viewModel.AppliedSearchQuery;

                                // Show the keyboard
                                searchBar.Focus();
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
                searchBar.Unfocus();
                // Focus is moved to the grid so it does not stay on the search bar.
                mainGrid.Focus();

                // Force the binding re-evaluation by setting the Text to null and back
                searchBar.Text = default;
                // The pause lets the null text take effect before the text is set again, for the
                // same re-evaluation reason as the filters.
                await Task.Delay(TimeSpan.FromMilliseconds(10));
                searchBar.Text = viewModel.SearchBarText;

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
                // Execute the CancelSearchCommand when a SearchBar is cancelled (i.e. Cancel or X is pressed)
                if ((BindingContext is MarketSearchTabViewModel viewModel) &&
                    (viewModel.CancelSearchCommand.CanExecute(null))) viewModel.CancelSearchCommand.Execute(null);
            } catch (Exception ex) {
                await HandleException(ex);
            }
        }
    }

    #endregion
}
