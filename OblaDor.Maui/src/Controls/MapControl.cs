/*
 * Exposes map settings and callbacks as a MAUI View whose state lives in bindable properties, so a
 * page can bind ids, a request action and commands to it. The public On... methods are the entry
 * points for map interactions. Each first updates the ShowingAnnotation and IsNavigating flags,
 * then raises the matching event and, where one exists, executes the bound command. Every bindable
 * property defaults to TwoWay binding, so values the control writes flow back to the bound source
 * even when the binding names no mode.
 */
using OblaDor.Maui.Core.Models;
using OblaDor.Maui.Models;
using System;

namespace OblaDor.Maui.Controls;

public class MapControl : View
{
    #region Event handlers

    public event EventHandler<PlacemarkClickEventArgs> PlacemarkClicked;
    public event EventHandler RequestDirections;
    public event EventHandler CancelDirections;
    public event EventHandler<EventArgs> ShowMapPicker;
    #endregion

    // --- Bindable Properties ---
    public static readonly BindableProperty MapActionProperty =
        BindableProperty.Create(nameof(MapAction), typeof(MapRequestAction), typeof(MapControl), null, BindingMode.TwoWay);

    public MapRequestAction MapAction
    {
        get => (MapRequestAction)GetValue(MapActionProperty);
        set => SetValue(MapActionProperty, value);
    }

    /// <summary>
    /// The Meridian string properties default to null until a binding or a caller sets them.
    /// </summary>
    public static readonly BindableProperty MeridianLocationIdProperty =
    BindableProperty.Create(nameof(MeridianLocationId), typeof(string), typeof(MapControl), default(string), BindingMode.TwoWay);

    public string MeridianLocationId
    {
        get => (string)GetValue(MeridianLocationIdProperty);
        set => SetValue(MeridianLocationIdProperty, value);
    }

    public static readonly BindableProperty MeridianFloorIdProperty =
        BindableProperty.Create(nameof(MeridianFloorId), typeof(string), typeof(MapControl), default(string), BindingMode.TwoWay);

    public string MeridianFloorId
    {
        get => (string)GetValue(MeridianFloorIdProperty);
        set => SetValue(MeridianFloorIdProperty, value);
    }

    public static readonly BindableProperty MeridianFloorMapIdProperty =
        BindableProperty.Create(nameof(MeridianFloorMapId), typeof(string), typeof(MapControl), default(string), BindingMode.TwoWay);

    public string MeridianFloorMapId
    {
        get => (string)GetValue(MeridianFloorMapIdProperty);
        set => SetValue(MeridianFloorMapIdProperty, value);
    }

    public static readonly BindableProperty MeridianShowRoomProperty =
    BindableProperty.Create(nameof(MeridianShowRoom), typeof(string), typeof(MapControl), default(string), BindingMode.TwoWay);

    public string MeridianShowRoom
    {
        get => (string)GetValue(MeridianShowRoomProperty);
        set => SetValue(MeridianShowRoomProperty, value);
    }

    public static readonly BindableProperty PlacemarkClickedCommandProperty =
    BindableProperty.Create(nameof(PlacemarkClickedCommand), typeof(System.Windows.Input.ICommand), typeof(MapControl), default(string), BindingMode.TwoWay);

    public System.Windows.Input.ICommand PlacemarkClickedCommand
    {
        get => (System.Windows.Input.ICommand)GetValue(PlacemarkClickedCommandProperty);
        set => SetValue(PlacemarkClickedCommandProperty, value);
    }
    
    /// <summary>
    /// Sets ShowingAnnotation before notifying, so event handlers and the command already see the
    /// annotation as shown. The same args object goes to both the event and the command. With no
    /// subscribers or no bound command, the null-conditional calls skip that step.
    /// </summary>
    public void OnPlacemarkClicked(PlacemarkClickEventArgs args)
    {
        ShowingAnnotation = true;
        PlacemarkClicked?.Invoke(this, args);
        PlacemarkClickedCommand?.Execute(args);
    }

    public static readonly BindableProperty DirectionsClickedCommandProperty =
    BindableProperty.Create(nameof(DirectionsClickedCommand), typeof(System.Windows.Input.ICommand), typeof(MapControl), default(string), BindingMode.TwoWay);

    public System.Windows.Input.ICommand DirectionsClickedCommand
    {
        get => (System.Windows.Input.ICommand)GetValue(DirectionsClickedCommandProperty);
        set => SetValue(DirectionsClickedCommandProperty, value);
    }

    /// <summary>
    /// Starting directions marks the control as navigating and hides the annotation, then notifies
    /// subscribers and runs DirectionsClickedCommand with the same args.
    /// </summary>
    public void OnRequestDirections(EventArgs args)
    {
        IsNavigating = true;
        ShowingAnnotation = false;
        RequestDirections?.Invoke(this, args);
        DirectionsClickedCommand?.Execute(args);
    }

    /// <summary>
    /// Cancelling clears both flags and raises only the CancelDirections event; no command is run
    /// here.
    /// </summary>
    public void OnCancelDirections(EventArgs args)
    {
        IsNavigating = false;
        ShowingAnnotation = false;
        CancelDirections?.Invoke(this, args);
    }

    /// <summary>
    /// Opening the map picker clears both flags, raises ShowMapPicker with EventArgs.Empty and runs
    /// MapPickerClickedCommand with a null parameter, so the command must not rely on one.
    /// </summary>
    public void OnMapPickerClicked()
    {
        IsNavigating = false;
        ShowingAnnotation = false;
        ShowMapPicker?.Invoke(this, EventArgs.Empty);
        MapPickerClickedCommand?.Execute(null);
    }

    public static readonly BindableProperty MapPickerClickedCommandProperty =
        BindableProperty.Create(nameof(MapPickerClickedCommand), typeof(System.Windows.Input.ICommand), typeof(MapControl), default(string), BindingMode.TwoWay);

    public System.Windows.Input.ICommand MapPickerClickedCommand
    {
        get => (System.Windows.Input.ICommand)GetValue(MapPickerClickedCommandProperty);
        set => SetValue(MapPickerClickedCommandProperty, value);
    }
    public static readonly BindableProperty MeridianSiteCodeProperty =
    BindableProperty.Create(nameof(MeridianSiteCode), typeof(string), typeof(MapControl), default(string), BindingMode.TwoWay);

    public string MeridianSiteCode
    {
        get => (string)GetValue(MeridianSiteCodeProperty);
        set => SetValue(MeridianSiteCodeProperty, value);
    }

    public static readonly BindableProperty MapRequestProperty =
    BindableProperty.Create(nameof(MapRequest), typeof(MapRequest), typeof(MapControl), default(MapRequest), BindingMode.TwoWay);

    public MapRequest MapRequest
    {
        get => (MapRequest)GetValue(MapRequestProperty);
        set => SetValue(MapRequestProperty, value);
    }


    /// <summary>
    /// These are plain CLR properties rather than bindable ones, so setting them raises no
    /// property-changed notification and bindings do not observe them. Within this class, only the
    /// On... methods above set them.
    /// </summary>
    public bool ShowingAnnotation { get; set; } = false;
    public bool IsNavigating { get; set; } = false;
}

/// <summary>
/// Carries the clicked placemark's Uid, Title and Location strings to PlacemarkClicked handlers and
/// to PlacemarkClickedCommand.
/// </summary>
public class PlacemarkClickEventArgs : EventArgs
{
    public string Uid { get; set; }
    public string Title { get; set; }
    public string Location { get; set; }
}
