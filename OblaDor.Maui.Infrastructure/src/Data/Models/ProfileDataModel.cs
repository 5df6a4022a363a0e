/*
 * Holds the registration read from a query result. Deserialize returns a new model whose
 * registration the supplied deserializer reads as a RegistrationEntity.
 */
using System;
using System.Collections.Generic;
using OblaDor.Maui.Application.Interfaces.Data;
using OblaDor.Maui.Core.Models;
using OblaDor.Maui.Infrastructure.Data.Entities;

namespace OblaDor.Maui.Infrastructure.Data.Models
{
    public class ProfileDataModel : IProfileDataModel
    {
        public Registration? Registration { get; set; }

        public IDataModelDeserializable Deserialize(
            IEnumerable<object> results,
            IDataEntityDeserializer dataDeserializer)
        {
            // Null results throw ArgumentNullException before any deserializing.
            ArgumentNullException.ThrowIfNull(results);

            return new ProfileDataModel
            {
                Registration = dataDeserializer.DeserializeDataEntity<RegistrationEntity>(results),
            };
        }
    }
}
