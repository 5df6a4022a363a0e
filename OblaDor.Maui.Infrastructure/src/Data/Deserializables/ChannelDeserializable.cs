/*
 * Maps a stored row onto a ChannelDeserializable. The id is read as an int, and the code, image
 * URL, name, short name and URL are read as strings. A null row gives null.
 */
using OblaDor.Maui.Core.Models;
using Extensions.CouchbaseLite.Extensions;
using System.Collections.Generic;

namespace OblaDor.Maui.Infrastructure.Data.Deserializables
{
    public class ChannelDeserializable : Channel, global::Extensions.CouchbaseLite.Models.IDataDeserializable
    {
        /// <summary>
        /// Deserialize reads nothing from the instance it is called on and returns a new object, so
        /// any empty ChannelDeserializable can serve as the factory for others.
        /// </summary>
        public global::Extensions.CouchbaseLite.Models.IDataDeserializable Deserialize(IEnumerable<KeyValuePair<string, object>> row)
        {
            var result =
                row != null
                    ? new ChannelDeserializable
                    {
                        channelCode = row.GetDataEntityString(nameof(Channel.channelCode)),
                        channelId = row.GetDataEntityInt(nameof(Channel.channelId)),
                        channelImageUrl = row.GetDataEntityString(nameof(Channel.channelImageUrl)),
                        channelName = row.GetDataEntityString(nameof(Channel.channelName)),
                        channelShortName = row.GetDataEntityString(nameof(Channel.channelShortName)),
                        channelUrl = row.GetDataEntityString(nameof(Channel.channelUrl))
                    }
                    : null;

            return result;
        }
    }
}
