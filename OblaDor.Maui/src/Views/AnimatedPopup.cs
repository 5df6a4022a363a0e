/*
 * Slides a popup's content up from below when it loads, lets the user drag it down, and slides it
 * away before closing. Setting Content sizes it to Height and moves it down by that same amount,
 * and its Loaded event then runs the slide up to offset zero. The pan handler follows downward
 * drags and, on release, either closes or slides back open depending on the distance.
 */
using System.ComponentModel;
using CommunityToolkit.Maui.Core.Extensions;
using CommunityToolkit.Maui.Views;
using Microsoft.Maui.Primitives;
using Colors = Microsoft.Maui.Graphics.Colors;
using LayoutAlignment = Microsoft.Maui.Primitives.LayoutAlignment;

namespace OblaDor.Maui.Views;

/// <summary>
/// UI component like a <see cref="Popup"/>, but can be animated through use of its content
/// </summary>
public abstract class AnimatedPopup : Popup
{
    /// <summary>
    /// Bindable Property for <see cref="Height"/>.
    /// </summary>
    public static readonly BindableProperty HeightProperty =
        BindableProperty.Create(nameof(HeightProperty), typeof(uint?), typeof(AnimatedPopup));

    /// <summary>
    /// Bindable property for <see cref="AnimationSpeed"/>.
    /// </summary>
    public static readonly BindableProperty AnimationSpeedProperty = BindableProperty.Create(
        nameof(AnimationSpeedProperty), typeof(uint?), typeof(AnimatedPopup));

    private const uint InitialPosition = 0;
    /// <summary>
    /// Vertical drag distance of the current pan, kept at zero or above and reset when the gesture
    /// completes.
    /// </summary>
    private double positionY;

    /// <summary>
    /// uint Speed of the animations in ms. Default value is 250
    /// </summary>
    public uint? AnimationSpeed
    {
        get => (uint?) GetValue(AnimationSpeedProperty) ?? 250;
        set => SetValue(AnimationSpeedProperty, value);
    }

    public uint? Height
    {
        // Falls back to 500 when unset or null, so the null-forgiving reads below always get a
        // value; it is both the content height and the slide distance.
        get => (uint?) GetValue(HeightProperty) ?? 500;
        set => SetValue(HeightProperty, value);
    }

    protected AnimatedPopup()
    {
        // sane('ish) default values

        Color = Colors.Transparent;
        HorizontalOptions = LayoutAlignment.Start;
        VerticalOptions = LayoutAlignment.Fill;

        PropertyChanged += OnPropertyChanged;
    }

    private void OnPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // Prepare the content for the opening animation once it is set.
        if (e.PropertyName != nameof(Content) || Content is null)
        {
            return;
        }

        // A translation equal to its own height puts the content one full height below its resting
        // spot, ready to slide up.
        Content.HeightRequest = Height!.Value;
        Content.TranslationY = Height!.Value;
        Content.Loaded += ContentOnLoaded;
    }

    private async void ContentOnLoaded(object? sender, EventArgs e) => await AnimateOpen();

    private async Task AnimateOpen()
    {
        if (Content is not null)
        {
            await Content.TranslateTo(InitialPosition, InitialPosition, AnimationSpeed!.Value,
                Easing.CubicIn);
        }
    }

    private async Task AnimateClose()
    {
        if (Content is not null)
        {
            await Content.TranslateTo(InitialPosition, Height!.Value, AnimationSpeed!.Value, Easing.CubicOut);
        }

        // The popup closes only after the slide-down animation has finished.
        await CloseAsync();
    }

    public async void CloseButton_Clicked(object? sender, EventArgs e) => await AnimateClose();

    public async void Popup_Panning(object? sender, PanUpdatedEventArgs e)
    {
        if (Content is null)
        {
            return;
        }

        switch (e.StatusType)
        {
            case GestureStatus.Running:
                positionY = e.TotalY;

                // Upward drags return without moving the content, so it cannot rise above its
                // resting position.
                if (positionY < InitialPosition)
                {
                    positionY = InitialPosition;
                    return;
                }

                Content.TranslationY = positionY;
                break;
            case GestureStatus.Completed:
                positionY = InitialPosition;
                double translationY = Content.TranslationY;

                // Height / 3 is integer division on the uint, so with the default of 500 the
                // threshold is 166. Releasing at 166 or more closes the popup, and anything less
                // slides the content back to 0.
                if (translationY >= Height / 3)
                {
                    await AnimateClose();
                    return;
                }
                await AnimateOpen();

                break;
        }
    }
}
