/*
 * Exposes five bindable properties for a tab-like view: a tap command, the tab this view stands
 * for, the currently selected tab, a title and a glyph. Values set in markup or through bindings
 * are stored in the property system, and the markup loaded by the constructor can read them from
 * there.
 */
using OblaDor.Maui.Application.Enums;
using OblaDor.Maui.Converters;
using Microsoft.Maui.Controls;
using System.Windows.Input;

namespace OblaDor.Maui.ViewsPartial;

public partial class FakeTabView : ContentView
{
    /// <summary>
    /// Registered with no default value and the default one-way binding mode, so TabTappedCommand,
    /// Title and Glyph read as null until something assigns them.
    /// </summary>
    public static readonly BindableProperty TabTappedCommandProperty =
        BindableProperty.Create(nameof(TabTappedCommand), typeof(ICommand), typeof(FakeTabView));
    public static readonly BindableProperty SelectedTabProperty =
        BindableProperty.Create(nameof(SelectedTab), typeof(TabType), typeof(FakeTabView));
    public static readonly BindableProperty TabProperty =
        BindableProperty.Create(nameof(Tab), typeof(TabType), typeof(FakeTabView));
    public static readonly BindableProperty TitleProperty =
        BindableProperty.Create(nameof(Title), typeof(string), typeof(FakeTabView));
    public static readonly BindableProperty GlyphProperty =
        BindableProperty.Create(nameof(Glyph), typeof(string), typeof(FakeTabView));

    /// <summary>
    /// Each accessor passes straight through GetValue and SetValue, so binding targets see the same
    /// value that code assigns.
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
    public TabType Tab
    {
        get => (TabType)GetValue(TabProperty);
        set => SetValue(TabProperty, value);
    }
    public string Title
    {
        get => (string)GetValue(TitleProperty);
        set => SetValue(TitleProperty, value);
    }
    public string Glyph
    {
        get => (string)GetValue(GlyphProperty);
        set => SetValue(GlyphProperty, value);
    }
    /// <summary>
    /// InitializeComponent loads the companion markup for this view.
    /// </summary>
    public FakeTabView()
	{
		InitializeComponent();
	}
}
