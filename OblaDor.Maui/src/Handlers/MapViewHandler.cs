#if ANDROID
using Android.Widget;
using OblaDor.Maui.Controls;
using Microsoft.Maui.Handlers;

namespace OblaDor.Maui.Handlers;

/// <summary>
/// Abstract base binding MapControl to an Android FrameLayout.
/// </summary>
public abstract class MapViewHandler(IPropertyMapper mapper, CommandMapper? commandMapper = null) : ViewHandler<MapControl, FrameLayout>(mapper, commandMapper)
{
}
#endif
