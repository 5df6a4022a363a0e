/*
 * Builds a model that holds a market and a registration, both deserialized from the same Couchbase
 * Lite query result row.
 */
using OblaDor.Maui.Core.Models;
using OblaDor.Maui.Infrastructure.Data.Entities;
using Couchbase.Lite.Query;
using Extensions.CouchbaseLite.Models;

namespace OblaDor.Maui.Infrastructure.Data.Models
{
    public class ScanAndGoPopupDataModel : IDataModelDeserializable
    {
        public Market Market { get; set; }
        public Registration Registration { get; set; }
        
        public IDataModelDeserializable Deserialize(Result result, IDataEntityDeserializer dataDeserializer)
        {
            ArgumentNullException.ThrowIfNull(result);

            // A new instance is returned instead of filling this one, so the object Deserialize is
            // called on stays unchanged.
            var model = new ScanAndGoPopupDataModel
            {
                Market = dataDeserializer.DeserializeDataEntity<MarketEntity>(result),
                Registration = dataDeserializer.DeserializeDataEntity<RegistrationEntity>(result)
            };

            return model;
        }
    }
}
