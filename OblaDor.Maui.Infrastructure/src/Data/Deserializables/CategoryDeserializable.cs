/*
 * Rebuilds a Category tree from a stored row. Each entry under categories goes back through
 * CategoryDeserializable, so nesting in the data becomes nesting of objects, as deep as the row
 * goes.
 */
using OblaDor.Maui.Core.Models;
using Extensions.CouchbaseLite.Extensions;
using System.Collections.Generic;

namespace OblaDor.Maui.Infrastructure.Data.Deserializables
{
    public class CategoryDeserializable : Category, global::Extensions.CouchbaseLite.Models.IDataDeserializable
    {
        public global::Extensions.CouchbaseLite.Models.IDataDeserializable Deserialize(IEnumerable<KeyValuePair<string, object>> row)
        {
            // categoryId and parentId are read as ints and the names as strings. The keys come
            // from nameof, so renaming a Category property changes which key is read.
            var result =
                row != null
                    ? new CategoryDeserializable
                    {
                        categories = row.ParseObjectArray("categories", new CategoryDeserializable()),
                        categoryId = row.GetDataEntityInt(nameof(Category.categoryId)),
                        categoryName = row.GetDataEntityString(nameof(Category.categoryName)),
                        displayName = row.GetDataEntityString(nameof(Category.displayName)),
                        parentId = row.GetDataEntityInt(nameof(Category.parentId))
                    }
                    : null;

            return result;
        }
    }
}
