/*
 * Turns a stored row of key/value pairs into a market entity. It covers dates, codes, image links,
 * the registration flag and nested categories, channel, concurrent markets, floor plan and
 * information sections. A hiding public Deserialize and an explicit application-interface
 * Deserialize build the same object from the same field list. The first finishes with
 * DeserializeAuditableProperties and the second with DeserializeAuditableEntityProperties. Both
 * return null when the row is null.
 */
using OblaDor.Maui.Core.Models;
using OblaDor.Maui.Infrastructure.Data.Deserializables;
using OblaDor.Maui.Infrastructure.Data.Extensions;
using Extensions.CouchbaseLite.Extensions;
using Extensions.CouchbaseLite.Models;
using IAppDataDeserializable = OblaDor.Maui.Application.Interfaces.Data.IDataDeserializable;
using IAppDataEntityReadOnly = OblaDor.Maui.Application.Interfaces.Data.IDataEntityReadOnly;

namespace OblaDor.Maui.Infrastructure.Data.Entities;

/// <summary>
/// Extends the Market model with deserialization only; nothing in this class writes a market back
/// to a row.
/// </summary>
public class MarketEntity : Market, IDataEntityReadOnly, IAppDataEntityReadOnly
{
    /// <summary>
    /// The new modifier hides the inherited member of the same signature, so calls made through a
    /// MarketEntity-typed reference run this version.
    /// </summary>
    public new IDataDeserializable? Deserialize(IEnumerable<KeyValuePair<string, object>> row)
    {
        // Each field is looked up by nameof of the property, so the stored document keys must
        // match the C# property names exactly, including casing such as isSELVELIXRegistration.
        // Nested arrays and objects go through their own deserializable types, one new instance
        // per field.
        var entity = row != null
            ? new MarketEntity
            {
                categories = row.ParseObjectArray(nameof(categories), new CategoryDeserializable()),
                channel = row.ParseObject(nameof(channel), new ChannelDeserializable()),
                concurrentMarkets = row.ParseObjectArray(nameof(concurrentMarkets), new ConcurrentMarketDeserializable()),
                cycleFromDate = row.GetDataEntityDateTimeOffsetWorkaround(nameof(cycleFromDate)),
                cycleToDate = row.GetDataEntityDateTimeOffsetWorkaround(nameof(cycleToDate)),
                enrollmentEndDate = row.GetDataEntityDateTimeOffsetWorkaround(nameof(enrollmentEndDate)),
                enrollmentStartDate = row.GetDataEntityDateTimeOffsetWorkaround(nameof(enrollmentStartDate)),
                eventCode = row.GetDataEntityString(nameof(eventCode)),
                floorPlan = row.ParseObject(nameof(floorPlan), new FloorPlanDeserializable()),
                fromDate = row.GetDataEntityDateTimeOffsetWorkaround(nameof(fromDate)),
                headlines = row.ParseStringArray(nameof(headlines)),
                isSELVELIXRegistration = row.GetDataEntityBoolean(nameof(isSELVELIXRegistration)),
                marketId = row.GetDataEntityInt(nameof(marketId)),
                marketInformation = row.ParseObjectArray(nameof(marketInformation), new MarketInformationDeserializable()),
                name = row.GetDataEntityString(nameof(name)),
                registeredBackgroundImageUrl = row.GetDataEntityString(nameof(registeredBackgroundImageUrl)),
                registrationLink = row.GetDataEntityString(nameof(registrationLink)),
                season = row.GetDataEntityString(nameof(season)),
                siteCode = row.GetDataEntityString(nameof(siteCode)),
                toDate = row.GetDataEntityDateTimeOffsetWorkaround(nameof(toDate)),
                unRegisteredBackgroundImageUrl = row.GetDataEntityString(nameof(unRegisteredBackgroundImageUrl)),
                eventLogoUrl = row.GetDataEntityString(nameof(eventLogoUrl)),
                heroImageUrl = row.GetDataEntityString(nameof(heroImageUrl)),
            }
            : null;

        // Audit properties are applied only after every market field is set on the new entity. A
        // null row leaves entity null, and the ?. returns null without dereferencing row!.
        return entity?.DeserializeAuditableProperties(row!);
    }

    /// <summary>
    /// This explicit application-interface implementation is called only through that interface
    /// type. Its initializer duplicates the one above field for field, so any added, renamed or
    /// retyped market field has to change in both, or the two paths return different objects.
    /// </summary>
    IAppDataDeserializable? IAppDataDeserializable.Deserialize(IEnumerable<KeyValuePair<string, object>> row)
    {
        // Each field must use the same getter as the public version, for example
        // GetDataEntityDateTimeOffsetWorkaround for the seven date fields, so that both paths
        // parse identical values.
        var entity = row != null
            ? new MarketEntity
            {
                categories = row.ParseObjectArray(nameof(categories), new CategoryDeserializable()),
                channel = row.ParseObject(nameof(channel), new ChannelDeserializable()),
                concurrentMarkets = row.ParseObjectArray(nameof(concurrentMarkets), new ConcurrentMarketDeserializable()),
                cycleFromDate = row.GetDataEntityDateTimeOffsetWorkaround(nameof(cycleFromDate)),
                cycleToDate = row.GetDataEntityDateTimeOffsetWorkaround(nameof(cycleToDate)),
                enrollmentEndDate = row.GetDataEntityDateTimeOffsetWorkaround(nameof(enrollmentEndDate)),
                enrollmentStartDate = row.GetDataEntityDateTimeOffsetWorkaround(nameof(enrollmentStartDate)),
                eventCode = row.GetDataEntityString(nameof(eventCode)),
                floorPlan = row.ParseObject(nameof(floorPlan), new FloorPlanDeserializable()),
                fromDate = row.GetDataEntityDateTimeOffsetWorkaround(nameof(fromDate)),
                headlines = row.ParseStringArray(nameof(headlines)),
                isSELVELIXRegistration = row.GetDataEntityBoolean(nameof(isSELVELIXRegistration)),
                marketId = row.GetDataEntityInt(nameof(marketId)),
                marketInformation = row.ParseObjectArray(nameof(marketInformation), new MarketInformationDeserializable()),
                name = row.GetDataEntityString(nameof(name)),
                registeredBackgroundImageUrl = row.GetDataEntityString(nameof(registeredBackgroundImageUrl)),
                registrationLink = row.GetDataEntityString(nameof(registrationLink)),
                season = row.GetDataEntityString(nameof(season)),
                siteCode = row.GetDataEntityString(nameof(siteCode)),
                toDate = row.GetDataEntityDateTimeOffsetWorkaround(nameof(toDate)),
                unRegisteredBackgroundImageUrl = row.GetDataEntityString(nameof(unRegisteredBackgroundImageUrl)),
                eventLogoUrl = row.GetDataEntityString(nameof(eventLogoUrl)),
                heroImageUrl = row.GetDataEntityString(nameof(heroImageUrl)),
            }
            : null;

        // This is the only step that differs from the public version:
        // DeserializeAuditableEntityProperties finishes the object instead of
        // DeserializeAuditableProperties.
        return entity?.DeserializeAuditableEntityProperties(row!);
    }
}
