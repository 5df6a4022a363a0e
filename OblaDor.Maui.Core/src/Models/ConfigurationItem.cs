/*
 * Entity carrying a single string value. ToString appends " value: ..." after the Entity's list of
 * metadata and audit fields.
 */
namespace OblaDor.Maui.Core.Models
{
    public class ConfigurationItem : Entity
    {
        public string? value { get; set; }

        public ConfigurationItem()
        {
        }

        // Copy constructor
        public ConfigurationItem(ConfigurationItem configurationItem) : base(configurationItem)
        {
            value = configurationItem.value;
        }

        public override string ToString()
        {
            return base.ToString() + $" value: {value}";
        }
    }
}
