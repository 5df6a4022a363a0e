// Stand-in for Syncfusion.Maui.Toolkit (not served here), written from the app's calls: touch effects around content.
namespace Syncfusion.Maui.Toolkit.EffectsView;

[Flags]
public enum SfEffects
{
    None = 0,
    Ripple = 1,
    Highlight = 2,
    Scale = 4,
    Selection = 8,
    Rotation = 16,
}

/// <summary>Hosts its content; the touch effects are kept, not drawn.</summary>
public class SfEffectsView : ContentView
{
    public SfEffects TouchDownEffects { get; set; } = SfEffects.Ripple;
    public SfEffects TouchUpEffects { get; set; } = SfEffects.None;
}
