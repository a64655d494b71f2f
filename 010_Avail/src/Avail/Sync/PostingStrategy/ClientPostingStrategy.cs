/*
 * Stores outbound changes directly in the segment store, folding each new change into the unsent
 * New change segments for the same agent, user and object. Every PostChanges overload chains down
 * to the ten-argument one, filling in ActionType.Unknown, no transaction, sequence -1, count 0 and
 * status New. Inventory segments are saved as they come, and end-of-sequence markers are not
 * supported here.
 */
using Avail.Sync.ChangeSegments;
using Avail.Sync.DataStore.RefData;
using System;
using System.Collections.Generic;

namespace Avail.Sync.PostingStrategy
{
    using Common.Logging;

    internal class ClientPostingStrategy : IPostingStrategy
    {
        protected readonly ILog LOG = LogManager.GetLogger("Avail.Sync");

        private ISegmentCompStrategy outboundCompStrategy;

        public ClientPostingStrategy(ISegmentCompStrategy comp)
        {
            this.outboundCompStrategy = comp;

        }

        void IPostingStrategy.PostInventory(string agentID, string userID, Guid? objectKey, int sourceVersion)
        {
            var inventory = new MessageSegment(userID, agentID, SegmentType.Inventory, SegmentStatus.New, objectKey, true, true, sourceVersion, null);
            inventory.Save();
        }

        void IPostingStrategy.PostChanges(string agentID, string userID, Guid objectKey, int sourceVersion, HashSet<DataStore.RefData.Change> changes)
        {
            (this as IPostingStrategy).PostChanges(agentID, userID, objectKey, sourceVersion, changes, ActionType.Unknown, null, -1, 0);
        }

        void IPostingStrategy.PostChanges(string agentID, string userID, Guid objectKey, int sourceVersion, HashSet<DataStore.RefData.Change> changes,
            RefData<ActionType> action)
        {
            (this as IPostingStrategy).PostChanges(agentID, userID, objectKey, sourceVersion, changes, action, null, -1, 0);
        }

        void IPostingStrategy.PostChanges(string agentID, string userID, Guid objectKey, int sourceVersion, HashSet<DataStore.RefData.Change> changes,
            RefData<ActionType> action, Guid? transactionID, int sequence, int transactionCount)
        {
            (this as IPostingStrategy).PostChanges(agentID, userID, objectKey, sourceVersion, changes, action, transactionID, sequence,
                transactionCount, SegmentStatus.New);
        }

        void IPostingStrategy.PostChanges(string agentID, string userID, Guid objectKey, int sourceVersion, HashSet<DataStore.RefData.Change> changes,
            RefData<ActionType> action, Guid? transactionID, int sequence, int transactionCount, RefData<SegmentStatus> status)
        {
            List<MessageSegment> segments = null;
            MessageSegment temp = null;

            try
            {
                temp = new MessageSegment(userID, agentID, SegmentType.Change, status, objectKey, true, true, sourceVersion,
                                               changes, action, transactionID, sequence, transactionCount);


                // The stored New change segments for this object are claimed by marking them
                // Processing before they are composited with the new one.
                segments = MessageSegment.GetSegments(agentID, new List<string> { userID }, objectKey, true, new List<RefData<SegmentType>> { SegmentType.Change }, new List<RefData<SegmentStatus>> { SegmentStatus.New });

                MessageSegment.MarkStatus(segments, SegmentStatus.Processing);
                segments.Add(temp);

                // The composite is the single segment that stands in for the claimed segments plus
                // the new change.
                var seg1 = outboundCompStrategy.CompositeSegments(segments);

                var pending = MessageSegment.GetSegments(seg1.AgentID, new List<string> { seg1.UserID }, seg1.ObjectKey, false, new List<RefData<SegmentType>> { SegmentType.Change }, new List<RefData<SegmentStatus>> { SegmentStatus.New, SegmentStatus.Pending });

                // A Delete composite removes the New and Pending changes this query returns.
                // Otherwise, if any remain, the composite waits as Pending behind them, and only
                // when none remain does it take the requested status.
                if (seg1.ChangeAction == ActionType.Delete)
                {
                    MessageSegment.DeleteFromDatabase(pending);
                }
                else if (pending.Count > 0)
                {
                    seg1.Status = SegmentStatus.Pending;
                }
                else
                {
                    seg1.Status = status;
                }
                seg1.Save();
            }
            catch (Exception ex)
            {
                LOG.Warn(ex);
                // On failure the claimed segments go back to New, so a later post can pick them
                // up, and the error is rethrown.
                if (segments != null)
                {
                    segments.Remove(temp);
                    MessageSegment.MarkStatus(segments, SegmentStatus.New);
                }
                throw;
            }
            // Once the composite is saved, the claimed segments are deleted; the new segment is
            // taken out of the list first because it was never stored on its own. Example: stored
            // New segments A and B plus change C become one saved composite, and A and B are
            // deleted.
            if (segments != null)
            {
                segments.Remove(temp);
                MessageSegment.DeleteFromDatabase(segments);
            }
        }

        void IPostingStrategy.Shutdown()
        {
            //no shutdown/cleanup needed
        }

        void IPostingStrategy.PostEndofSequence(string agentId, string userId, Guid sequenceId)
        {
            throw new NotSupportedException();
        }
    }
}
