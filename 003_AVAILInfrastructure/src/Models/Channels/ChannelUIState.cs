using System.Collections.Generic;

namespace AVAIL.Infrastructure.Models.Channels
{
    /// <summary>
    /// The side panel regions a channel opens with; the first entry that can be shown wins.
    /// </summary>
    public class ChannelUIState
    {
        public List<SidePanelState> SidePanel { get; set; } = new List<SidePanelState>();
    }
}
