/*
 * Named string constants for filter categories, one per category. The values contain spaces and
 * capitals, so any code that compares against them must match these exact strings.
 */
namespace OblaDor.Maui.Application.Constants;

public static class FilterNames
{
    public const string ProductCategories = "Product Categories";
    public const string Locations = "Locations";
    public const string NewToMarket = "New To Market";
    public const string ShowSpecials = "Show Specials";
    public const string Style = "Style";
    public const string PricePoint = "Price Point";
    public const string ProductAttributes = "Product Attributes";
    public const string ShowroomDetails = "Showroom Details";
}
