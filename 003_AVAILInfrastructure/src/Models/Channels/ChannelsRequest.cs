namespace AVAIL.Infrastructure.Models.Channels
{
    /// <summary>
    /// Request for IChannelService.GetChannels.
    /// </summary>
    public class ChannelsRequest
    {
    }
}
