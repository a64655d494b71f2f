namespace AVAIL.Infrastructure.Models.Channels
{
    /// <summary>
    /// Answer to IChannelService.GetChannelAsync(ChannelRequest).
    /// </summary>
    public class ChannelModel
    {
    }
}
