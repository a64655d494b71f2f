using System.Collections.Generic;
using Avail.Sync.DataStore.RefData;

namespace Avail.Sync.InventorySegments
{
    /// <summary>
    /// Default client behavior class to select inventory segments for Shipping to the Server
    /// </summary>
    class SelectInventoryBehavior: ISelectInventoryBehavior
    {
        /// <summary>
        /// Only outbound Inventory segments still in New status are returned, so segments already
        /// moved to another status are not selected again.
        /// </summary>
        List<MessageSegment> ISelectInventoryBehavior.SelectInventorySegments()
        {
            return MessageSegment.GetSegments(isInbound: false,
                                              segmentTypes: new List<RefData<SegmentType>> { SegmentType.Inventory },
                                              statusList: new List<RefData<SegmentStatus>> { SegmentStatus.New });
        }
    }
}
