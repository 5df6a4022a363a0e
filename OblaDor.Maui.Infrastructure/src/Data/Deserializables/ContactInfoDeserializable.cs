/*
 * Copies seventeen string fields from a stored row into a ContactInfoDeserializable, one lookup
 * per field, each keyed by its ContactInfo property name. The fields are postal address parts,
 * telephone and SMS numbers, two emails and social profile links.
 */
using OblaDor.Maui.Core.Models;
using Extensions.CouchbaseLite.Extensions;
using System.Collections.Generic;

namespace OblaDor.Maui.Infrastructure.Data.Deserializables
{
    /// <summary>
    /// Extends ContactInfo with the IDataDeserializable contract and adds no fields of its own, so
    /// the result can be used wherever a ContactInfo is expected.
    /// </summary>
    public class ContactInfoDeserializable : ContactInfo, global::Extensions.CouchbaseLite.Models.IDataDeserializable
    {
        public global::Extensions.CouchbaseLite.Models.IDataDeserializable Deserialize(IEnumerable<KeyValuePair<string, object>> row)
        {
            // Every field goes through GetDataEntityString, so a non-string property added to
            // ContactInfo would need a different getter here. Any property left out of this
            // initializer keeps its default value on the new object.
            var result =
                row != null
                    ? new ContactInfoDeserializable
                    {
                        city = row.GetDataEntityString(nameof(ContactInfo.city)),
                        contactName = row.GetDataEntityString(nameof(ContactInfo.contactName)),
                        country = row.GetDataEntityString(nameof(ContactInfo.country)),
                        email = row.GetDataEntityString(nameof(ContactInfo.email)),
                        facebookUrl = row.GetDataEntityString(nameof(ContactInfo.facebookUrl)),
                        instagramUrl = row.GetDataEntityString(nameof(ContactInfo.instagramUrl)),
                        pinterestUrl = row.GetDataEntityString(nameof(ContactInfo.pinterestUrl)),
                        postalCode = row.GetDataEntityString(nameof(ContactInfo.postalCode)),
                        secondaryEmail = row.GetDataEntityString(nameof(ContactInfo.secondaryEmail)),
                        smsNumber = row.GetDataEntityString(nameof(ContactInfo.smsNumber)),
                        snapchatUrl = row.GetDataEntityString(nameof(ContactInfo.snapchatUrl)),
                        stateProvince = row.GetDataEntityString(nameof(ContactInfo.stateProvince)),
                        streetAddress1 = row.GetDataEntityString(nameof(ContactInfo.streetAddress1)),
                        streetAddress2 = row.GetDataEntityString(nameof(ContactInfo.streetAddress2)),
                        telephone = row.GetDataEntityString(nameof(ContactInfo.telephone)),
                        twitterUrl = row.GetDataEntityString(nameof(ContactInfo.twitterUrl)),
                        youtubeUrl = row.GetDataEntityString(nameof(ContactInfo.youtubeUrl))
                    }
                    : null;

            // A null row returns null rather than an empty contact, so callers must check before
            // treating the result as a ContactInfo.
            return result;
        }
    }
}
