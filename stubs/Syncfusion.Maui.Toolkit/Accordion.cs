// Stand-in for Syncfusion.Maui.Toolkit (not served here), written from the app's calls: the accordion.
using System.Collections;
using System.ComponentModel;

namespace Syncfusion.Maui.Toolkit.Accordion;

/// <summary>
/// Builds an accordion by stacking one item per ItemsSource entry, made from ItemTemplate, in a
/// vertical layout. Tapping an item's header toggles IsExpanded. Before the new value is applied,
/// coercion finds the enclosing SfAccordion, which raises Expanding or Collapsing with the item's
/// index. Setting Cancel turns the value back. An accepted change shows or hides the content and
/// moves the item to the Expanded or Collapsed visual state.
/// </summary>
public class ExpandingAndCollapsingEventArgs(int index) : CancelEventArgs
{
    public int Index { get; } = index;
}

/// <summary>Items made from <see cref="ItemTemplate"/> for each of <see cref="ItemsSource"/>, stacked vertically.</summary>
public class SfAccordion : ContentView
{
    public static readonly BindableProperty ItemsSourceProperty =
        BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SfAccordion), null,
            propertyChanged: (b, _, n) => BindableLayout.SetItemsSource(((SfAccordion)b).items, (IEnumerable?)n));

    public static readonly BindableProperty ItemTemplateProperty =
        BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(SfAccordion), null,
            propertyChanged: (b, _, n) => BindableLayout.SetItemTemplate(((SfAccordion)b).items, (DataTemplate?)n));

    readonly VerticalStackLayout items = new();

    public SfAccordion()
    {
        Content = items;
    }

    public IEnumerable? ItemsSource { get => (IEnumerable?)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
    public DataTemplate? ItemTemplate { get => (DataTemplate?)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }

    /// <summary>Raised before an item expands; setting Cancel keeps it collapsed.</summary>
    public event EventHandler<ExpandingAndCollapsingEventArgs>? Expanding;

    /// <summary>Raised before an item collapses; setting Cancel keeps it expanded.</summary>
    public event EventHandler<ExpandingAndCollapsingEventArgs>? Collapsing;

    public IReadOnlyList<AccordionItem> Items => items.Children.OfType<AccordionItem>().ToList();

    internal bool Allows(AccordionItem item, bool expand)
    {
        var args = new ExpandingAndCollapsingEventArgs(items.Children.IndexOf(item));
        (expand ? Expanding : Collapsing)?.Invoke(this, args);
        return !args.Cancel;
    }
}

/// <summary>A header that toggles <see cref="IsExpanded"/> when tapped, above content shown only while expanded.</summary>
public class AccordionItem : ContentView
{
    public static readonly BindableProperty IsExpandedProperty =
        BindableProperty.Create(nameof(IsExpanded), typeof(bool), typeof(AccordionItem), false, BindingMode.TwoWay,
            coerceValue: (b, v) => ((AccordionItem)b).CoerceExpanded((bool)v),
            propertyChanged: (b, _, n) => ((AccordionItem)b).OnExpandedChanged((bool)n));

    public static readonly BindableProperty HeaderProperty =
        BindableProperty.Create(nameof(Header), typeof(View), typeof(AccordionItem), null,
            propertyChanged: (b, _, n) => ((AccordionItem)b).headerHost.Content = (View?)n);

    public static new readonly BindableProperty ContentProperty =
        BindableProperty.Create(nameof(Content), typeof(View), typeof(AccordionItem), null,
            propertyChanged: (b, _, n) => ((AccordionItem)b).contentHost.Content = (View?)n);

    public static readonly BindableProperty HeaderBackgroundProperty =
        BindableProperty.Create(nameof(HeaderBackground), typeof(Brush), typeof(AccordionItem), null,
            propertyChanged: (b, _, n) => ((AccordionItem)b).headerHost.Background = (Brush?)n);

    readonly ContentView headerHost = new();
    readonly ContentView contentHost = new() { IsVisible = false };

    public AccordionItem()
    {
        var tap = new TapGestureRecognizer();
        tap.Tapped += (_, _) => Toggle();
        headerHost.GestureRecognizers.Add(tap);
        base.Content = new VerticalStackLayout { Children = { headerHost, contentHost } };
    }

    public bool IsExpanded { get => (bool)GetValue(IsExpandedProperty); set => SetValue(IsExpandedProperty, value); }
    public View? Header { get => (View?)GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }
    public new View? Content { get => (View?)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
    public Brush? HeaderBackground { get => (Brush?)GetValue(HeaderBackgroundProperty); set => SetValue(HeaderBackgroundProperty, value); }

    /// <summary>What a tap on the header does.</summary>
    public void Toggle() => IsExpanded = !IsExpanded;

    object CoerceExpanded(bool expand)
    {
        if (expand == IsExpanded)
            return expand;
        var accordion = FindAccordion();
        return accordion is null || accordion.Allows(this, expand) ? expand : !expand;
    }

    void OnExpandedChanged(bool expanded)
    {
        contentHost.IsVisible = expanded;
        VisualStateManager.GoToState(this, expanded ? "Expanded" : "Collapsed");
    }

    SfAccordion? FindAccordion()
    {
        for (var parent = Parent; parent is not null; parent = parent.Parent)
            if (parent is SfAccordion accordion)
                return accordion;
        return null;
    }
}
