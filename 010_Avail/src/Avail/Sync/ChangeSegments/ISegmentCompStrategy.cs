/*
 * Declares a strategy that merges a list of message segments into one resulting segment.
 */
using System.Collections.Generic;
using Avail.Sync.DataStore.RefData;

namespace Avail.Sync.ChangeSegments
{
	internal interface ISegmentCompStrategy
	{
		MessageSegment CompositeSegments(List<MessageSegment> segments);
	}
}
