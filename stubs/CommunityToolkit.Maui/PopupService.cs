// Stand-in for CommunityToolkit.Maui (not served here), written from the app's calls: the popup service.
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Views;

namespace CommunityToolkit.Maui;

/// <summary>Closes the popup that is showing (the one opened last).</summary>
public class PopupService : IPopupService
{
    public void ClosePopup(object? result = null) => Popup.TopmostOpen?.Close(result);
}
