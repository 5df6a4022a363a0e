/*
 * A reusable card view that exposes an image address, a header text and a command with its
 * parameter as bindable properties, so a parent page can set or bind them. Each property is backed
 * by the bindable-property store rather than a field.
 */
using OblaDor.Maui.Models;
using System.Windows.Input;

namespace OblaDor.Maui.ViewsPartial;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class BigImageCardView : ContentView
{
    /// <summary>
    /// Registered with a null default and one-way binding, so values flow from the bound source
    /// into the card and never back.
    /// </summary>
    public static readonly BindableProperty ImageUriProperty = BindableProperty.Create(nameof(ImageUri), typeof(string), typeof(BigImageCardView), default(string), BindingMode.OneWay);

    public string ImageUri
    {
        // Reads from the bindable store, so values set through bindings, styles or this wrapper
        // all return the same value.
        get => (string)GetValue(ImageUriProperty);
        set => SetValue(ImageUriProperty, value);
    }

    public static readonly BindableProperty ImageCommandProperty = BindableProperty.Create(nameof(ImageCommand), typeof(ICommand), typeof(BigImageCardView), default(ICommand), BindingMode.OneWay);

    public ICommand ImageCommand
    {
        get => (ICommand)GetValue(ImageCommandProperty);
        set => SetValue(ImageCommandProperty, value);
    }

    /// <summary>
    /// Typed as object so any value can be passed along with the command.
    /// </summary>
    public static readonly BindableProperty ImageCommandParameterProperty = BindableProperty.Create(nameof(ImageCommandParameter), typeof(object), typeof(BigImageCardView), default(object), BindingMode.OneWay);

    public object ImageCommandParameter
    {
        get => GetValue(ImageCommandParameterProperty);
        set => SetValue(ImageCommandParameterProperty, value);
    }

    public static readonly BindableProperty HeaderProperty = BindableProperty.Create(nameof(Header), typeof(string), typeof(BigImageCardView), default(string), BindingMode.OneWay);

    public string Header
    {
        get => (string)GetValue(HeaderProperty);
        set => SetValue(HeaderProperty, value);
    }

    public BigImageCardView()
    {
        // Loads the compiled XAML layout, so the card's child elements exist only after this call.
        InitializeComponent();
    }
}
