/*
 * Reports a retry request two ways: OnTryAgainTapped raises the TryAgainTapped event, then runs
 * the bindable TryAgainCommand, so a page can react by handler or by binding.
 */
using System;
using System.Windows.Input;

namespace OblaDor.Maui.ViewsPartial;

public partial class NoInternetConnectionView : ContentView
{
	public static readonly BindableProperty TryAgainCommandProperty = BindableProperty.Create(nameof(TryAgainCommand),
		typeof(ICommand), typeof(NoInternetConnectionView));

	public event EventHandler<EventArgs> TryAgainTapped;

	public ICommand TryAgainCommand
	{
		get => (ICommand)GetValue(TryAgainCommandProperty);
		set => SetValue(TryAgainCommandProperty, value);
	}

	public NoInternetConnectionView()
	{
		InitializeComponent();
	}

	void OnTryAgainTapped(object sender, EventArgs e)
	{
		TryAgainTapped?.Invoke(sender, e);
		// The command gets the tap's EventArgs as its parameter; either step is skipped when
		// nothing is attached.
		TryAgainCommand?.Execute(e);
	}
}
