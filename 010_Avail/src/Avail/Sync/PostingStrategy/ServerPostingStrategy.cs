/*
 * Stores changes for a user on the server side after a security check, compositing a normal change
 * with that user's waiting change segments for the object. The overloads chain to the ten-argument
 * PostChanges with the same defaults as the client strategy. Inventory segments are saved with
 * version 0 whatever version is passed, and end-of-sequence markers are not supported.
 */
using Avail.Sync.ChangeSegments;
using Avail.Sync.DataStore.RefData;
using System;
using System.Collections.Generic;
using System.Linq;
using AVAIL.Infrastructure.Interfaces;
using ILog = Common.Logging.ILog;
using LogManager = Common.Logging.LogManager;

namespace Avail.Sync.PostingStrategy
{
    internal class ServerPostingStrategy : IPostingStrategy
    {
        protected readonly ILog LOG = LogManager.GetLogger("Avail.Sync");

        private ISegmentCompStrategy outboundCompStrategy;

        public ServerPostingStrategy(ISegmentCompStrategy comp)
        {
            this.outboundCompStrategy = comp;
        }
        void IPostingStrategy.PostInventory(string agentID, string userID, Guid? objectKey, int version)
        {
            var inventory = new MessageSegment(userID, agentID, SegmentType.Inventory, SegmentStatus.New, objectKey, true, true, 0, null);
            inventory.Save();
        }

        void IPostingStrategy.PostChanges(string agentID, string userID, Guid objectKey, int sourceVersion, HashSet<DataStore.RefData.Change> changes)
        {
            (this as IPostingStrategy).PostChanges(agentID, userID, objectKey, sourceVersion, changes, ActionType.Unknown, null, -1, 0);
        }

        void IPostingStrategy.PostChanges(string agentID, string userID, Guid objectKey, int sourceVersion, HashSet<DataStore.RefData.Change> changes, RefData<ActionType> action)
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
            // When a user fails the check, nothing is stored and the caller is not told.
            if(!DataSyncController.Instance.SecurityCheck(userID)) 
            {
                return;
            }

            List<MessageSegment> segments = null;
            MessageSegment temp = null;

            try
            {
                // Every New and Pending change segment for the object is marked Processing before
                // the branch below is chosen.
                var pendingDelete = MessageSegment.GetSegments(agentID, new List<string> { userID }, objectKey, true, new List<RefData<SegmentType>> { SegmentType.Change }, new List<RefData<SegmentStatus>> { SegmentStatus.New, SegmentStatus.Pending });
                if (pendingDelete.Count > 0)
                    MessageSegment.MarkStatus(pendingDelete, SegmentStatus.Processing); 

                var seg1 = new MessageSegment(userID, agentID, SegmentType.Change, status, objectKey, true, true, sourceVersion,
                                                              changes, action, transactionID, sequence, transactionCount);
                temp = seg1;

                // Deletes and Pending posts skip compositing and are saved as their own segment.
                // segments then stays null, so the claimed segments are neither composited nor
                // deleted.
                if (action!=ActionType.Delete && status!=SegmentStatus.Pending)
                { 
                    // Only segments whose Status does not read Pending are composited; those that
                    // read Pending are saved again as they are and kept out of the delete.
                    segments = pendingDelete.Where(os => os.Status != SegmentStatus.Pending).ToList();

                    foreach (var pending in pendingDelete.Where(os => os.Status == SegmentStatus.Pending))
                        pending.Save();

                    segments.Add(seg1);
                    temp = outboundCompStrategy.CompositeSegments(segments);
                } 

                // temp holds either the new segment or the composite, whichever the branch above
                // chose.
                temp.Save();
            }
            catch (Exception ex)
            {
                // Unlike the client strategy, this path does not reset the claimed segments to New
                // before the rethrow.
                LOG.Warn(ex);
                throw;
            }
            // The composited inputs are deleted once the result is saved. Removing temp first
            // keeps the result from being deleted when it is one of the list's entries.
            if (segments != null)
            {
                segments.Remove(temp);
                MessageSegment.DeleteFromDatabase(segments);
            }
        }

        void IPostingStrategy.Shutdown()
        {
            //no cleanup needed
        }

        void IPostingStrategy.PostEndofSequence(string agentId, string userId, Guid sequenceId)
        {
            throw new NotSupportedException();
        }
    }
}
