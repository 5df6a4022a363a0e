/*
 * Declares route lookups for navigation. It gets relative routes for page-model types and checks
 * whether routes are registered or valid. It also maps routes to and from page-model types,
 * RootPageType and TabType values. Lookups from a route return nullable enums.
 * TryParseUriAndNavigationRoute reports parse success as a bool with out results. The TabType
 * alias pins that name to the Application.Enums type.
 */
using OblaDor.Maui.Application.Common;
using OblaDor.Maui.Application.Enums;
using OblaDor.Maui.Enums;
using TabType = OblaDor.Maui.Application.Enums.TabType;
using OblaDor.Maui.ViewModels;
using System;

namespace OblaDor.Maui.Interfaces;

public interface INavigationRouteManager

{
    #region Methods

    string GetRelativeRoute<TBasePageModel>() where TBasePageModel : BasePageModel;

    bool IsRegisteredRoute(string route);

    Type GetPageModelTypeForRoute(string route);

    void ThrowIfInvalidRoute(NavigationRoute navigationRoute);

    string GetTabRoute(NavigationRoute navigationRoute, bool relative);

    RootPageType? GetRootPageTypeForRoute(string route);

    string GetRouteForRootPageType(RootPageType rootPageType);

    TabType? GetTabTypeForRoute(string route);

    string GetRouteForTabType(TabType tabType);

    void ThrowIfInvalidRelativeRoute(string relativeRoute);

    bool TryParseUriAndNavigationRoute(string uriString, out Uri uri, out NavigationRoute navigationRoute);

    #endregion
}
