/*
 * Holds a mutable list of data model type names, empty until entries are added.
 */
namespace OblaDor.Maui.Infrastructure.Data.Configuration;

public class DataModelConfiguration
{
	public IList<string> DeserializableDataModelTypes { get; } = new List<string>();
}
