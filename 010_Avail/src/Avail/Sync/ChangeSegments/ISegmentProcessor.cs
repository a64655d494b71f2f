/*
 * Declares a processor for a batch of message segments, with synchronous and asynchronous forms of
 * the same call.
 */
using System.Collections.Generic;
using Avail.Sync.DataStore.RefData;

namespace Avail.Sync.ChangeSegments
{
	internal interface ISegmentProcessor
	{
		void ProcessSegments(List<MessageSegment> segments);
		void ProcessSegmentsAsync(List<MessageSegment> segments);
	}
}
