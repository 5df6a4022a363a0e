/*
 * Copies a company's brief description, full description and website URL from a stored row into a
 * CompanyInformationDeserializable, reading each as a string. A null row gives null.
 */
using OblaDor.Maui.Core.Models;
using Extensions.CouchbaseLite.Extensions;
using System.Collections.Generic;

namespace OblaDor.Maui.Infrastructure.Data.Deserializables
{
    public class CompanyInformationDeserializable : CompanyInformation, global::Extensions.CouchbaseLite.Models.IDataDeserializable
    {
        public global::Extensions.CouchbaseLite.Models.IDataDeserializable Deserialize(IEnumerable<KeyValuePair<string, object>> row)
        {
            // Keys are built with nameof, so each stored key must match the CompanyInformation
            // property name for the field to be filled.
            var result =
                row != null
                    ? new CompanyInformationDeserializable
                    {
                        briefDescription = row.GetDataEntityString(nameof(CompanyInformation.briefDescription)),
                        companyWebsiteUrl = row.GetDataEntityString(nameof(CompanyInformation.companyWebsiteUrl)),
                        completeDescription = row.GetDataEntityString(nameof(CompanyInformation.completeDescription))
                    }
                    : null;

            return result;
        }
    }
}
