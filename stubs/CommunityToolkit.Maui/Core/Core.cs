// Stand-in for CommunityToolkit.Maui (not served here), written from the app's calls: CommunityToolkit.Maui.Core types.
namespace CommunityToolkit.Maui.Core
{
    public enum StatusBarStyle
    {
        Default,
        LightContent,
        DarkContent,
    }

    public interface IPopupService
    {
        void ClosePopup(object? result = null);
    }

    public class PopupOpenedEventArgs : EventArgs
    {
        public static new PopupOpenedEventArgs Empty { get; } = new();
    }

    public class PopupClosedEventArgs(object? result, bool wasDismissedByTappingOutsideOfPopup) : EventArgs
    {
        public object? Result { get; } = result;
        public bool WasDismissedByTappingOutsideOfPopup { get; } = wasDismissedByTappingOutsideOfPopup;
    }
}

namespace CommunityToolkit.Maui.Core.Platform
{
    public static class KeyboardExtensions
    {
        /// <summary>There is no soft keyboard here: the view only loses focus.</summary>
        public static Task<bool> HideKeyboardAsync(this ITextInput textInput, CancellationToken token = default)
        {
            token.ThrowIfCancellationRequested();
            if (textInput is VisualElement element && element.IsFocused)
                element.Unfocus();
            // Always true in this stub; the toolkit's HideKeyboardAsync reports whether a soft
            // keyboard was actually hidden.
            return Task.FromResult(true);
        }
    }
}

namespace CommunityToolkit.Maui.Core.Extensions
{
    using System.Collections.ObjectModel;

    public static class ObservableCollectionExtensions
    {
        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> source) => new(source);
    }
}
