/*
 * Copies the six audit fields (created, deleted, modified, each with a "By" string and an "On"
 * date) between an entity and a key-value row. Reading goes through the string getter and the
 * tolerant date reader; writing adds each property under the same six keys.
 */
using Extensions.CouchbaseLite.Models;

namespace Extensions.CouchbaseLite.Extensions;

public static class DataEntityExtensions
{
    /// <summary>
    /// A null row returns null and leaves the entity untouched; otherwise the same entity instance
    /// is filled in and returned.
    /// </summary>
    public static IDataEntityReadOnly? DeserializeAuditableProperties(this IDataEntityReadOnly dataEntity, IEnumerable<KeyValuePair<string, object?>>? row)
    {
        if (row is null)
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

    /// <summary>
    /// IDictionary.Add throws if any of the six keys is already present, so the dictionary must not
    /// hold them yet. The same dictionary is returned, so calls can be chained.
    /// </summary>
    public static IDictionary<string, object?> SerializeAuditableProperties(this IDictionary<string, object?> dictionary, IDataEntityReadWrite dataEntity)
    {
        dictionary.Add("createdBy", dataEntity.createdBy);
        dictionary.Add("createdOn", dataEntity.createdOn);
        dictionary.Add("deletedBy", dataEntity.deletedBy);
        dictionary.Add("deletedOn", dataEntity.deletedOn);
        dictionary.Add("modifiedBy", dataEntity.modifiedBy);
        dictionary.Add("modifiedOn", dataEntity.modifiedOn);

        return dictionary;
    }
}
