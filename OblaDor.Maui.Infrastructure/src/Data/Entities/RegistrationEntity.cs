/*
 * Reads a registration record from a stored row for two data interfaces. The public Deserialize
 * serves the Couchbase-side contract and the explicit one serves the application-layer contract.
 * Both copy the same nine string fields and then pass the row to an auditable-properties step, and
 * they differ only in which extension method performs that step.
 */
using OblaDor.Maui.Infrastructure.Data.Extensions;
using Extensions.CouchbaseLite.Extensions;
using System.Collections.Generic;

namespace OblaDor.Maui.Infrastructure.Data.Entities
{
    /// <summary>
    /// Implements both IDataEntity interfaces on top of Core.Models.Registration, so one type can
    /// be handed to either data layer.
    /// </summary>
    public class RegistrationEntity : Core.Models.Registration, Application.Interfaces.Data.IDataEntity, global::Extensions.CouchbaseLite.Models.IDataEntity
    {
        /// <summary>
        /// Runs when the object is used as the Couchbase IDataEntity or as the class itself. The
        /// nine registration fields are set first, and DeserializeAuditableProperties then reads
        /// its fields from the same row.
        /// </summary>
        public global::Extensions.CouchbaseLite.Models.IDataDeserializable Deserialize(IEnumerable<KeyValuePair<string, object>> row)
        {
            var entity =
                row != null
                    ? new RegistrationEntity
                    {
                        accountName = row.GetDataEntityString(nameof(Core.Models.Registration.accountName)),
                        badgeId = row.GetDataEntityString(nameof(Core.Models.Registration.badgeId)),
                        eventCode = row.GetDataEntityString(nameof(Core.Models.Registration.eventCode)),
                        firstName = row.GetDataEntityString(nameof(Core.Models.Registration.firstName)),
                        lastName = row.GetDataEntityString(nameof(Core.Models.Registration.lastName)),
                        postalCode = row.GetDataEntityString(nameof(Core.Models.Registration.postalCode)),
                        profileId = row.GetDataEntityString(nameof(Core.Models.Registration.profileId)),
                        stateProvince = row.GetDataEntityString(nameof(Core.Models.Registration.stateProvince)),
                        userCity = row.GetDataEntityString(nameof(Core.Models.Registration.userCity))
                    }
                    : null;

            // The null-conditional skips the auditable step for a null row, so null comes back
            // instead of an exception.
            return entity?.DeserializeAuditableProperties(row);
        }

        /// <summary>
        /// This must be an explicit implementation because it has the same parameters as the public
        /// method but a different return type. It runs only when called through the
        /// application-layer interface, and its field list duplicates the public one, so any field
        /// added there must be added here too.
        /// </summary>
        Application.Interfaces.Data.IDataDeserializable Application.Interfaces.Data.IDataDeserializable.Deserialize(IEnumerable<KeyValuePair<string, object>> row)
        {
            var entity =
                row != null
                    ? new RegistrationEntity
                    {
                        accountName = row.GetDataEntityString(nameof(Core.Models.Registration.accountName)),
                        badgeId = row.GetDataEntityString(nameof(Core.Models.Registration.badgeId)),
                        eventCode = row.GetDataEntityString(nameof(Core.Models.Registration.eventCode)),
                        firstName = row.GetDataEntityString(nameof(Core.Models.Registration.firstName)),
                        lastName = row.GetDataEntityString(nameof(Core.Models.Registration.lastName)),
                        postalCode = row.GetDataEntityString(nameof(Core.Models.Registration.postalCode)),
                        profileId = row.GetDataEntityString(nameof(Core.Models.Registration.profileId)),
                        stateProvince = row.GetDataEntityString(nameof(Core.Models.Registration.stateProvince)),
                        userCity = row.GetDataEntityString(nameof(Core.Models.Registration.userCity))
                    }
                    : null;

            // Finishes with DeserializeAuditableEntityProperties instead of
            // DeserializeAuditableProperties. A null row again gives null.
            return entity?.DeserializeAuditableEntityProperties(row);
        }
    }
}
