namespace OblaDor.Maui.Extensions;

/// <summary>
/// Extensions for working with Page instances (e.g., navigation).
/// </summary>
public static class PageExtensions
{
    /// <summary>
    /// Gets the actual Page that is currently on-screen, factoring in container pages such as Shell and FlyoutPage 
    /// </summary>
    /// <param name="currentPage">The top-level Page to start from (e.g., <code>Application.Current.MainPage</code>)</param>
    /// <returns>Page containing the current full-screen UI</returns>
    public static Page GetCurrentPage(this Page currentPage)
    {
        // See if we currently have any modals pushed onto the navigation stack.
        // Just grab the last entry in the collection.
        // Ex. parent page pushes a login modal page, then that page pushes a regular (not modal) page onto the stack, we want to see the login page.
        var modalPage = currentPage.NavigationProxy.ModalStack.LastOrDefault();
        // A modal page wins over every container below it, so a pushed login modal is reported
        // even while a Shell or flyout page sits underneath.
        if (modalPage != null)
            return modalPage;

        // Check first to see if it's a FlyoutPage.
        if (currentPage is FlyoutPage flyoutPage)
            return GetCurrentPage(flyoutPage.Detail);

        // Check for Shell navigation,
        // which can occur when we are using the flyout menu and we navigated directly to a ContentPage using a route.
        if (currentPage is Shell shell)
        {
            // Verify something is currently being shown.
            if (shell.CurrentItem?.CurrentItem is IShellSectionController currentSectionController)
            {
                // Get the hierarchy of pages inside this Shell section to see what we are currently viewing.
                return currentSectionController.PresentedPage;
            }
        }

        // Check for a container page such as TabPage/CarouselPage derived from MultiPage<PageT>.
        // This needs to be near the end of our checks because we can hit this case if there is no active Shell.
        if (currentPage is IPageContainer<Page> container)
            return GetCurrentPage(container.CurrentPage);

        // Not a container page. Return the page we were passed originally (recursion anchor).
        return currentPage;
    }
}
