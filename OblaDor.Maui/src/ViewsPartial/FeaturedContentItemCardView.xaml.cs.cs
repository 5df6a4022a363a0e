/*
 * Defines a card view that exposes an add-to-plan command and its parameter as bindable
 * properties, so the page hosting the card can supply both through data binding.
 */
using System.Windows.Input;

namespace OblaDor.Maui.ViewsPartial;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class FeaturedContentItemCardView : ContentView
{

    /// <summary>
    /// No default value is given, so the command reads as null until a binding or setter supplies
    /// one.
    /// </summary>
    public static readonly BindableProperty AddToPlanCommandProperty =
        BindableProperty.Create(
            nameof(AddToPlanCommand),
            typeof(ICommand),
            typeof(FeaturedContentItemCardView));

    public ICommand AddToPlanCommand
    {
        get => (ICommand)GetValue(AddToPlanCommandProperty);
        set => SetValue(AddToPlanCommandProperty, value);
    }

    /// <summary>
    /// Typed as object so any value can be passed along with the command; it also defaults to null.
    /// </summary>
    public static readonly BindableProperty AddToPlanCommandParameterProperty =
            BindableProperty.Create(
                nameof(AddToPlanCommandParameter),
                typeof(object),
                typeof(FeaturedContentItemCardView));

    public object AddToPlanCommandParameter
    {
        get => GetValue(AddToPlanCommandParameterProperty);
        set => SetValue(AddToPlanCommandParameterProperty, value);
    }

    public FeaturedContentItemCardView()
    {
        // Loads the compiled XAML layout; it must run before the view's child elements exist.
        InitializeComponent();
    }
}
