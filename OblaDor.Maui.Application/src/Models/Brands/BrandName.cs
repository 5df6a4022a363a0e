namespace OblaDor.Maui.Application.Models.Brands;

/// <summary>
/// A brand's id and name.
/// </summary>
public class BrandName
{
    public string Id { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
}
