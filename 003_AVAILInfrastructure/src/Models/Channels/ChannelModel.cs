using AVAIL.Infrastructure.Interfaces;

namespace AVAIL.Infrastructure.Models.Channels
{
    /// <summary>
    /// Answer to IChannelService.GetChannelAsync(ChannelRequest).
    /// </summary>
    public class ChannelModel
    {
        /// <summary>
        /// The channel asked for.
        /// </summary>
        public IChannel Channel { get; set; }
    }
}
