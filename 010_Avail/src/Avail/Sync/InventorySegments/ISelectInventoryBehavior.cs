/*
 * Declares how inventory segments are chosen for the next round of work.
 */
using System.Collections.Generic;
using Avail.Sync.DataStore.RefData;

namespace Avail.Sync.InventorySegments
{
	internal interface ISelectInventoryBehavior
	{
		List<MessageSegment> SelectInventorySegments();

	}
}
