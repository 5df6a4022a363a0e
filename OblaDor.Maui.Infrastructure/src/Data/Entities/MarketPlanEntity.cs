/*
 * Maps a market plan, a market id paired with a profile id, to and from a stored key/value row.
 * Shared helpers add the audit fields after the two fields of its own.
 */
using OblaDor.Maui.Core.Models;
using Extensions.CouchbaseLite.Extensions;
using Extensions.CouchbaseLite.Models;

namespace OblaDor.Maui.Infrastructure.Data.Entities
{
    public class MarketPlanEntity : MarketPlan, IDataEntityReadWrite
    {
        public new IDataDeserializable Deserialize(IEnumerable<KeyValuePair<string, object>>? row)
        {
            var entity = row != null
                ? new MarketPlanEntity
                {
                    marketId = row.GetDataEntityInt(nameof(MarketPlan.marketId)),
                    profileId = row.GetDataEntityString(nameof(MarketPlan.profileId))
                }
                : null;

            // A null row still yields null despite the non-nullable return type, because the
            // trailing ! only suppresses the compiler warning.
            return entity?.DeserializeAuditableProperties(row!)!;
        }

        public IDictionary<string, object?> Serialize()
        {
            var data = new Dictionary<string, object?>
            {
                { nameof(marketId), marketId },
                { nameof(profileId), profileId }
            };

            // The keys match the names Deserialize reads, so a written plan reads back with the
            // same ids. The cast gives the extension call the IDictionary receiver type it is
            // resolved against.
            return ((IDictionary<string, object?>)data).SerializeAuditableProperties(this);
        }
    }
}
