using OblaDor.Maui.Infrastructure.Data.Models;

namespace OblaDor.Maui.Infrastructure.Data.Models;

public class FilterData
{
    public FilterData(string name)
    {
        Name = name;
        // Values starts as an empty list so callers can add pairs without a null check.
        Values = new List<Tuple<string, string>>();
    }

    public string Name { get; set; }
    public List<Tuple<string, string>> Values { get; set; }
}
