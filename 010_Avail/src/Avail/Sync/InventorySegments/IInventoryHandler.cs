/*
 * Declares a handler for inbound inventory segments, with synchronous and asynchronous forms of
 * the same call.
 */
using System.Collections.Generic;
using Avail.Sync.DataStore.RefData;

namespace Avail.Sync.InventorySegments
{
	internal interface IInventoryHandler
	{
		void ProcessInventory(List<MessageSegment> inboundSegments);
		void ProcessInventoryAsync(List<MessageSegment> inboundSegments);
	}
}
