using System;

namespace AVAIL.Infrastructure.Models.Channels
{
    /// <summary>
    /// One side panel region; RegionId names the lens when RegionType is Lens.
    /// </summary>
    public class SidePanelState
    {
        public RegionType RegionType { get; set; }
        public Guid RegionId { get; set; }
    }
}
