// Stand-in for the phone's platform part of MAUI (not available on plain net10.0): handlers without native views.
// A real handler builds an Android view; these only carry the MauiContext (services, dispatcher) so that
// Shell resolves pages from DI and the element counts as "on screen" (IsPlatformEnabled, alerts).
using Microsoft.Maui;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Handlers;

namespace MauiPlatform;

/// <summary>Handler for non-visual elements (Application, Window): a placeholder platform object and the MauiContext.</summary>
public sealed class HeadlessElementHandler : ElementHandler<IElement, object>
{
    public HeadlessElementHandler(IMauiContext context) : base(new PropertyMapper<IElement>()) => SetMauiContext(context);
    protected override object CreatePlatformElement() => new();
}

/// <summary>Handler for visual elements (Shell, pages): no layout, no drawing; reports the size it is offered.</summary>
public sealed class HeadlessViewHandler : ElementHandler<IView, object>, IViewHandler
{
    public HeadlessViewHandler(IMauiContext context) : base(new PropertyMapper<IView>()) => SetMauiContext(context);
    protected override object CreatePlatformElement() => new();

    public bool HasContainer { get; set; }
    public object? ContainerView => null;
    IView? IViewHandler.VirtualView => VirtualView;

    public Size GetDesiredSize(double widthConstraint, double heightConstraint) =>
        new(double.IsInfinity(widthConstraint) ? 0 : widthConstraint, double.IsInfinity(heightConstraint) ? 0 : heightConstraint);

    public void PlatformArrange(Rect frame) { }
}

/// <summary>Named font sizes, in device-independent units as on a phone.</summary>
internal sealed class FontNamedSizes : Microsoft.Maui.Controls.Internals.IFontNamedSizeService
{
    public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
    {
        NamedSize.Micro => 10,
        NamedSize.Small or NamedSize.Caption => 12,
        NamedSize.Medium or NamedSize.Body or NamedSize.Subtitle => 16,
        NamedSize.Large => 20,
        NamedSize.Title => 24,
        _ => 14,
    };
}
