/*
 * Declares the app's navigation contract over MAUI Shell. It covers startup with an initial route,
 * retrying pending navigation, changing the user and entering or leaving a market, and opening
 * URIs. Pages can be pushed by relative route or by page-model type, then popped or swapped by tab
 * switching. Hooks run before and after back navigation, and events signal leaving a market and
 * deep links that need authentication.
 */
using OblaDor.Maui.Application.Common;
using OblaDor.Maui.Application.Enums;
using OblaDor.Maui.Core.Models;
using OblaDor.Maui.ViewModels;
using Microsoft.Maui.Controls;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace OblaDor.Maui.Interfaces;

public interface IAppNavigation
{
    void Initialize(string initialRoute);

    Task TryPendingNavigationAsync(Action<NavigationRoute> onAuthenticationRequiredForPendingRoute = null);

    void ChangeUser(User user);

    void EnterMarket(int marketId, TabType tabType);

    void LeaveMarket();
    
    Task OpenUriAsync(string uriString, bool? navigateInApp = null);

    void PushRoute(string relativeRoute, IDictionary<string, object> parameters = null);

    void Push<TBasePageModel>(IDictionary<string, object> parameters = null) where TBasePageModel : BasePageModel;

    /// <summary>
    /// The page model type fixes T, so the callback's argument type must match the result type
    /// declared by its BaseResultPageModel.
    /// </summary>
    void Push<TBaseResultPageModel, T>(IDictionary<string, object> parameters
        , Action<T> resultAction)
        where TBaseResultPageModel : BaseResultPageModel<T>;

    void Pop();

    void PopAll();

    void SwitchTabs(TabType tabType, IDictionary<string, object> parameters = null);

    void PreprocessBackNavigation(IDictionary<string, object> parameters);

    /// <summary>
    /// Takes Shell's ShellNavigatedEventArgs, so it is meant for after a Shell navigation
    /// completes.
    /// </summary>
    void PostprocessBackNavigation(ShellNavigatedEventArgs args);
    
    event LeavingMarketEvent LeavingMarket;
    
    event DeepLinkArrivedRequiringAuthenticationEvent DeepLinkArrivedRequiringAuthentication;
}
