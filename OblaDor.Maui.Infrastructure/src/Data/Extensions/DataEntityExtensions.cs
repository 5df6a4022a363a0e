/*
 * Copies the six audit fields between a stored row and an entity, with a by and an on value each
 * for created, deleted and modified. Both directions use the same six key names, so a dictionary
 * written by the serializer reads back through the deserializer.
 */
using System.Collections.Generic;
using OblaDor.Maui.Application.Interfaces.Data;
using Extensions.CouchbaseLite.Extensions;

namespace OblaDor.Maui.Infrastructure.Data.Extensions;

public static class DataEntityExtensions
{
    public static IDataEntityReadOnly? DeserializeAuditableEntityProperties(this IDataEntityReadOnly dataEntity, IEnumerable<KeyValuePair<string, object?>>? row)
    {
        // A null row leaves the entity untouched and returns null rather than the entity.
        if (row == null)
        {
            return null;
        }

        dataEntity.createdBy = row.GetDataEntityString("createdBy");
        dataEntity.createdOn = row.GetDataEntityDateTimeOffsetWorkaround("createdOn");

        dataEntity.deletedBy = row.GetDataEntityString("deletedBy");
        dataEntity.deletedOn = row.GetDataEntityDateTimeOffsetWorkaround("deletedOn");

        dataEntity.modifiedBy = row.GetDataEntityString("modifiedBy");
        dataEntity.modifiedOn = row.GetDataEntityDateTimeOffsetWorkaround("modifiedOn");

        return dataEntity;
    }

    public static IDictionary<string, object?> SerializeAuditableEntityProperties(this IDictionary<string, object?> dictionary, IDataEntityReadWrite dataEntity)
    {
        // Add is used rather than the indexer, so on a Dictionary a key that is already present
        // throws ArgumentException.
        dictionary.Add("createdBy", dataEntity.createdBy);
        dictionary.Add("createdOn", dataEntity.createdOn);

        dictionary.Add("deletedBy", dataEntity.deletedBy);
        dictionary.Add("deletedOn", dataEntity.deletedOn);

        dictionary.Add("modifiedBy", dataEntity.modifiedBy);
        dictionary.Add("modifiedOn", dataEntity.modifiedOn);

        return dictionary;
    }
}
