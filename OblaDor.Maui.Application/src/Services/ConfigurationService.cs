/*
 * A read-only facade over the configuration repository that returns every configuration item or
 * the value stored for one id. It adds no caching, validation or transformation of its own.
 */
using OblaDor.Maui.Application.Interfaces.Data;
using OblaDor.Maui.Application.Interfaces.Repositories;
using OblaDor.Maui.Application.Interfaces.Services;

namespace OblaDor.Maui.Application.Services
{
    /// <inheritdoc />
    public class ConfigurationService : IConfigurationService
    {
        private readonly IConfigurationRepository _configurationRepository;

        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="configurationRepository">An assigned <see cref="IConfigurationRepository" />.</param>
        public ConfigurationService(IConfigurationRepository configurationRepository)
        {
            _configurationRepository = configurationRepository;
        }

        /// <inheritdoc />
        public IEnumerable<IConfigurationItemDataModel> GetConfigurationItems()
        {
            return _configurationRepository.GetConfigurationItems();
        }

        /// <inheritdoc />
        public string GetConfigurationValue(string id)
        {
            // Whatever the repository does for an unknown or null id, such as returning null or
            // throwing, reaches the caller unchanged.
            return _configurationRepository.GetConfigurationValue(id);
        }
    }
}
