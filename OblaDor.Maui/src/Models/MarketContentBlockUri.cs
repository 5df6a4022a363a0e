/*
 * Pairs a link with a nullable flag for opening it inside the app.
 */
namespace OblaDor.Maui.Models;

public class MarketContentBlockUri
{
    public string Uri { get; set; }
    public bool? NavigateInApp { get; set; }
}
