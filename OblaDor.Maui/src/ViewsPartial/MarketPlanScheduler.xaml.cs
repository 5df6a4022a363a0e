/*
 * Hosts a bindable market plan schedule model and runs its date-selected command whenever a radio
 * button in the view becomes checked.
 */
using OblaDor.Maui.ViewModels;

namespace OblaDor.Maui.ViewsPartial;

public partial class MarketPlanScheduler : ContentView
{
    /// <summary>
    /// Defaults to one-way binding, so the view reads the model from its source and never pushes it
    /// back.
    /// </summary>
    public static readonly BindableProperty ViewModelProperty =
        BindableProperty.Create(
            "ViewModel",
            typeof(MarketPlanScheduleBaseModel),
            typeof(MarketPlanScheduler),
            defaultBindingMode:BindingMode.OneWay);

    public MarketPlanScheduleBaseModel ViewModel
    {
        get => (MarketPlanScheduleBaseModel)GetValue(ViewModelProperty);
        set => SetValue(ViewModelProperty, value);
    }

    public MarketPlanScheduler()
    {
        InitializeComponent();
    }

    private void RadioButton_CheckedChanged(object sender, CheckedChangedEventArgs e)
    {
        // CheckedChanged also fires for the button being unchecked, so only the newly checked one
        // runs the command, once per switch; ViewModel must already be set.
        if (e.Value)
            ViewModel.DateSelectedCommand.Execute(null);
    }
}
