/*
 * Declares a card view whose six bindable properties carry a header, a URI text, a call-to-action
 * command with its parameter, an icon preset collection and a tap command into the card's XAML.
 * Each CLR property only wraps GetValue and SetValue on its static BindableProperty, so bindings,
 * styles and direct assignment share one stored value. All six start as null and bind TwoWay
 * unless a binding names another mode.
 */
namespace OblaDor.Maui.ViewsPartial;
public partial class IconPresetsCardView : global::Microsoft.Maui.Controls.ContentView
{
    public string Header
    {
        // GetValue returns object, so the cast is needed; with the null default, consumers of
        // Header must cope with null until something sets it.
        get => (string)GetValue(HeaderProperty);
        set => SetValue(HeaderProperty, value);
    }
    /// <summary>
    /// The registered name "Header" and the field name HeaderProperty follow the convention XAML
    /// uses to find the property, so renaming one without the others breaks markup that sets
    /// Header.
    /// </summary>
    public static readonly global::Microsoft.Maui.Controls.BindableProperty HeaderProperty = global::Microsoft.Maui.Controls.BindableProperty.Create(
      "Header",
      typeof(string),
      typeof(IconPresetsCardView),
      defaultValue: default(string),
      defaultBindingMode: global::Microsoft.Maui.Controls.BindingMode.TwoWay
       );
    public string UriText
    {
        get => (string)GetValue(UriTextProperty);
        set => SetValue(UriTextProperty, value);
    }
    public static readonly global::Microsoft.Maui.Controls.BindableProperty UriTextProperty = global::Microsoft.Maui.Controls.BindableProperty.Create(
      "UriText",
      typeof(string),
      typeof(IconPresetsCardView),
      defaultValue: default(string),
      defaultBindingMode: global::Microsoft.Maui.Controls.BindingMode.TwoWay
       );
    public global::System.Windows.Input.ICommand CtaCommand
    {
        get => (global::System.Windows.Input.ICommand)GetValue(CtaCommandProperty);
        set => SetValue(CtaCommandProperty, value);
    }
    /// <summary>
    /// Commands default to null, so until a command is bound, any control using CtaCommand has
    /// nothing to execute.
    /// </summary>
    public static readonly global::Microsoft.Maui.Controls.BindableProperty CtaCommandProperty = global::Microsoft.Maui.Controls.BindableProperty.Create(
      "CtaCommand",
      typeof(global::System.Windows.Input.ICommand),
      typeof(IconPresetsCardView),
      defaultValue: default(global::System.Windows.Input.ICommand),
      defaultBindingMode: global::Microsoft.Maui.Controls.BindingMode.TwoWay
       );
    public object CtaCommandParameter
    {
        get => (object)GetValue(CtaCommandParameterProperty);
        set => SetValue(CtaCommandParameterProperty, value);
    }
    public static readonly global::Microsoft.Maui.Controls.BindableProperty CtaCommandParameterProperty = global::Microsoft.Maui.Controls.BindableProperty.Create(
      "CtaCommandParameter",
      typeof(object),
      typeof(IconPresetsCardView),
      defaultValue: default(object),
      defaultBindingMode: global::Microsoft.Maui.Controls.BindingMode.TwoWay
       );
    /// <summary>
    /// Replacing the collection raises a property change, while adding or removing items on the
    /// same instance only raises the collection's own CollectionChanged event.
    /// </summary>
    public global::System.Collections.ObjectModel.ObservableCollection<global::OblaDor.Maui.Models.MarketContentBlockCardIconPresets> IconPresets
    {
        get => (global::System.Collections.ObjectModel.ObservableCollection<global::OblaDor.Maui.Models.MarketContentBlockCardIconPresets>)GetValue(IconPresetsProperty);
        set => SetValue(IconPresetsProperty, value);
    }
    public static readonly global::Microsoft.Maui.Controls.BindableProperty IconPresetsProperty = global::Microsoft.Maui.Controls.BindableProperty.Create(
      "IconPresets",
      typeof(global::System.Collections.ObjectModel.ObservableCollection<global::OblaDor.Maui.Models.MarketContentBlockCardIconPresets>),
      typeof(IconPresetsCardView),
      defaultValue: default(global::System.Collections.ObjectModel.ObservableCollection<global::OblaDor.Maui.Models.MarketContentBlockCardIconPresets>),
      defaultBindingMode: global::Microsoft.Maui.Controls.BindingMode.TwoWay
       );
    public global::System.Windows.Input.ICommand TappedIconPresetCommand
    {
        get => (global::System.Windows.Input.ICommand)GetValue(TappedIconPresetCommandProperty);
        set => SetValue(TappedIconPresetCommandProperty, value);
    }
    public static readonly global::Microsoft.Maui.Controls.BindableProperty TappedIconPresetCommandProperty = global::Microsoft.Maui.Controls.BindableProperty.Create(
      "TappedIconPresetCommand",
      typeof(global::System.Windows.Input.ICommand),
      typeof(IconPresetsCardView),
      defaultValue: default(global::System.Windows.Input.ICommand),
      defaultBindingMode: global::Microsoft.Maui.Controls.BindingMode.TwoWay
       );
    public IconPresetsCardView()
    {
        // InitializeComponent is generated from the paired XAML and builds the visual tree.
        InitializeComponent();
    }
}
