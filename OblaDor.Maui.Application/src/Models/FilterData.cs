namespace OblaDor.Maui.Application.Models;

public class FilterData
{
    public FilterData(string name, FilterType filterType)
    {
        Name = name;
        FilterType = filterType;
        // Values starts as an empty list so callers can add entries without a null check.
        Values = new List<Tuple<string, string?, string?>>();
    }

    public string Name { get; set; }
    public FilterType FilterType { get; set; }
    public List<Tuple<string, string?, string?>> Values { get; set; }
}
