/*
 * Declares how a caller picks the message segments it will work on next.
 */
using System.Collections.Generic;
using Avail.Sync.DataStore.RefData;

namespace Avail.Sync.ChangeSegments
{
	public interface ISelectSegmentBehavior
	{
		List<MessageSegment> SelectSegments();

	}
}
