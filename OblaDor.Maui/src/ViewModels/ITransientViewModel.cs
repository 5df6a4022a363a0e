namespace OblaDor.Maui.ViewModels;

/// <summary>
/// Marks a page model whose page is pushed on top of a shell page and created anew for each push
/// (ServiceCollectionExtensions.AddTransientPage).
/// </summary>
public interface ITransientViewModel
{
}
