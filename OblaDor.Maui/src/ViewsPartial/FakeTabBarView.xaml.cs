/*
 * Gives this tab bar a tap command and a selected tab as bindable properties, so a host page can
 * bind both into the view.
 */
using System.Windows.Input;
using OblaDor.Maui.Application.Enums;

namespace OblaDor.Maui.ViewsPartial;

#pragma warning disable MAUIG2045 // Bad BindableProperty delegate signature

public partial class FakeTabBarView : ContentView
{
    /// <summary>
    /// One-way: values flow from the binding source into this view and are never pushed back.
    /// </summary>
    public static readonly BindableProperty TabTappedCommandProperty =
        BindableProperty.Create(nameof(TabTappedCommand), typeof(ICommand), typeof(FakeTabBarView), null,
            BindingMode.OneWay);

    public static readonly BindableProperty SelectedTabProperty= BindableProperty.Create(nameof(SelectedTab), typeof(TabType), typeof(FakeTabBarView),null,BindingMode.OneWay);

    /// <summary>
    /// Reads and writes go through the bindable property store, so bindings and direct assignments
    /// share one value.
    /// </summary>
    public ICommand TabTappedCommand
    {
        get => (ICommand)GetValue(TabTappedCommandProperty);
        set => SetValue(TabTappedCommandProperty, value);
    }

    public TabType SelectedTab
    {
        get => (TabType)GetValue(SelectedTabProperty);
        set => SetValue(SelectedTabProperty, value);
    }

    public FakeTabBarView()
	{
		InitializeComponent();
	}
}
