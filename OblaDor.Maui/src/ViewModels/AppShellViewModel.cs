namespace OblaDor.Maui.ViewModels;

/// <summary>
/// Binding context of AppShell; the shell XAML binds nothing yet.
/// </summary>
public partial class AppShellViewModel : BaseViewModel
{
}
