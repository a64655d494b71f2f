/*
 * Pairs one channel group view model with one channel view model in a single object; either side
 * can also be set later through the public setters.
 */
namespace Avail.UI.ViewModels
{
    public class ChannelGroupToChannelViewModel
    {
        public ChannelGroupViewModel ChannelGroup { get; set; }

        public ChannelViewModel Channel { get; set; }

        public ChannelGroupToChannelViewModel() { }

        public ChannelGroupToChannelViewModel(ChannelGroupViewModel channelGroup, ChannelViewModel channel) : this()
        {
            ChannelGroup = channelGroup;
            Channel = channel;
        }
    }
}
