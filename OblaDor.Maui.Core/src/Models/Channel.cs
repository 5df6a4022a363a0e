/*
 * Plain data describing a channel: a code, a numeric id, names, and image and page URLs.
 */
namespace OblaDor.Maui.Core.Models
{
    public class Channel
    {
        public string? channelCode             { get; set; }
        public int? channelId                  { get; set; }
        public string? channelImageUrl         { get; set; }
        public string? channelName             { get; set; }
        public string? channelShortName        { get; set; }
        public string? channelUrl              { get; set; }

        public Channel()
        {
        }

        /// <summary>
        /// Every property is a string or an int?, so copying each one field by field already gives
        /// a fully independent object.
        /// </summary>
        public Channel(Channel channel)
        {
            channelCode        = channel.channelCode;
            channelId          = channel.channelId;
            channelImageUrl    = channel.channelImageUrl;
            channelName        = channel.channelName;
            channelShortName   = channel.channelShortName;
            channelUrl         = channel.channelUrl;
        }
    }
}
