using System;

namespace AVAIL.Infrastructure.Models.Channels
{
    /// <summary>
    /// Request for one channel by its identifier.
    /// </summary>
    public class ChannelRequest
    {
        public Guid Id { get; set; }
    }
}
