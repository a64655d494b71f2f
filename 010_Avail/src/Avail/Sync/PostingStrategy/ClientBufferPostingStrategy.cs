/*
 * Queues outbound segments in memory and writes them in batches to new files in the outbound
 * changes folder. Each post builds a segment and pushes it through a dataflow chain: a buffer, a
 * step that restarts the timer, a batch block of 1000 items, and a write action. A batch is
 * released when it fills or when the timer fires, which happens 5 seconds after the last segment
 * passed, because every segment pushes the due time back. Shutdown flushes the partial batch and
 * waits for every write to finish.
 */
using Avail.Sync.DataStore.RefData;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks.Dataflow;

namespace Avail.Sync.PostingStrategy
{
    using Avail.Sync.ChangeSegments;
    using Common.Logging;
    using AVAIL.Infrastructure.Interfaces;

    /// <summary>
    /// This posting stratagy buffers segments and writes them to new files
    /// each batch of segments that arrive within a 5 second period get written to a new file
    /// </summary>
    internal class ClientBufferPostingStrategy : IPostingStrategy
    {
        protected readonly ILog LOG = LogManager.GetLogger("Avail.Sync");

        private readonly object mlocker = new Object();
        private System.Threading.Timer mTimer;
        /// <summary>
        /// Every post sets this and every file write reads it, so the identity segment carries the
        /// user of the most recent post.
        /// </summary>
        private string mUserId;
        private const string FILE_EXTENSION = "pdcs"; //  pending data changes
        private ISegmentCompStrategy outboundCompStrategy;

        private BatchBlock<MessageSegment> mBatch;
        private BufferBlock<MessageSegment> mBuffer;
        private ActionBlock<IEnumerable<MessageSegment>> mWriteBlock;

        public ClientBufferPostingStrategy()
        {
            var triggerAfter = 5000;
            // PropagateCompletion lets Shutdown complete only the buffer and have completion flow
            // on to the write block.
            var options = new DataflowLinkOptions { PropagateCompletion = true };

            mBuffer = new BufferBlock<MessageSegment>();

            TransformBlock<MessageSegment, MessageSegment> startTimer = new TransformBlock<MessageSegment, MessageSegment>(value =>
           {
               LOG.Debug($"Item {value.DatabaseKey} passed through timer ");
               // Restarts the one-shot timer for each item, so items arriving at 0 s, 3 s and 6 s
               // trigger a single batch at 11 s.
               mTimer.Change(triggerAfter, Timeout.Infinite);
               return value;
           });

            // Emits a batch as soon as 1000 segments are queued; smaller groups wait for
            // TriggerBatch from the timer or for completion.
            mBatch = new BatchBlock<MessageSegment>(1000);

            mWriteBlock = new ActionBlock<IEnumerable<MessageSegment>>(WriteToFile);

            mBuffer.LinkTo(startTimer, options);
            startTimer.LinkTo(mBatch, options);
            mBatch.LinkTo(mWriteBlock, options);

            // Created with only a callback, the timer has no due time and stays idle until the
            // first segment reaches the Change call. The lambda reads mTimer only when it runs,
            // and no item can be posted before the constructor returns.
            mTimer = new System.Threading.Timer((_)=>
            {
                mBatch.TriggerBatch();
            });
        }

        void IPostingStrategy.PostEndofSequence(string agentId, string userId, Guid sequenceId)
        {
            this.PostInternal(userId, agentId, SegmentType.EndOfSequence, sequenceId, 0, null, ActionType.Unknown, null, -1, 0, SegmentStatus.New);
        }

        void IPostingStrategy.PostInventory(string agentID, string userID, Guid? objectKey, int sourceVersion)
        {
            this.PostInternal(userID, agentID, SegmentType.Inventory, objectKey, sourceVersion, null, ActionType.Unknown, null, -1, 0, SegmentStatus.New);
        }

        void IPostingStrategy.PostChanges(string agentID, string userID, Guid objectKey, int sourceVersion, HashSet<DataStore.RefData.Change> changes)
        {
            this.PostInternal(userID, agentID, SegmentType.Change, objectKey, sourceVersion, changes, ActionType.Unknown, null, -1, 0, SegmentStatus.New);
        }

        void IPostingStrategy.PostChanges(string agentID, string userID, Guid objectKey, int sourceVersion, HashSet<DataStore.RefData.Change> changes, RefData<ActionType> action)
        {
            this.PostInternal(userID, agentID, SegmentType.Change, objectKey, sourceVersion, changes, action, null, -1, 0, SegmentStatus.New);
        }

        void IPostingStrategy.PostChanges(string agentID, string userID, Guid objectKey, int sourceVersion, HashSet<DataStore.RefData.Change> changes,
            RefData<ActionType> action, Guid? transactionID, int sequence, int transactionCount)
        {
            this.PostInternal(userID, agentID, SegmentType.Change, objectKey, sourceVersion, changes, action, transactionID, sequence,
                transactionCount, SegmentStatus.New);
        }

        void IPostingStrategy.PostChanges(string agentID, string userID, Guid objectKey, int sourceVersion, HashSet<DataStore.RefData.Change> changes,
            RefData<ActionType> action, Guid? transactionID, int sequence, int transactionCount, RefData<SegmentStatus> status)
        {
            this.PostInternal(userID, agentID, SegmentType.Change, objectKey, sourceVersion, changes, action, transactionID, sequence,
                transactionCount, status);
        }

        void PostInternal(string userId, string agentId, RefData<SegmentType> type, Guid? objectKey, int sourceVersion, HashSet<DataStore.RefData.Change> changes, RefData<ActionType> action, Guid? transactionId, int sequence, int transactionCount, RefData<SegmentStatus> status)
        {
            this.mUserId = userId;


            MessageSegment segment = null;
            try
            {
                segment = new MessageSegment(userId, agentId, type, status, objectKey, true, true, sourceVersion,
                                  changes, action, transactionId, sequence, transactionCount);

                // Blocks until the buffer accepts the segment. The unbounded buffer accepts at
                // once unless it has been completed, in which case the result is false and the
                // segment is dropped. Exceptions are logged and not passed back to the caller.
                mBuffer.SendAsync(segment).Wait();
            }
            catch (Exception e)
            {
                LOG.Warn(e);
            }
        }

        private MessageSegment CreateIdentitySegment()
        {
            ILocalCredentials localCred = null;
            try
            {
                // The access token comes from the current thread principal; if the principal is
                // not of the expected facade type, the cast throws and the file is written without
                // an identity line.
                localCred = (ILocalCredentials)((ICurrentPrincipalFacade)System.Threading.Thread.CurrentPrincipal).CustomIdentity;
            }
            catch (Exception e)
            {
                LOG.Warn(e);
                return null;
            }

            HashSet<DataStore.RefData.Change> difs = new HashSet<DataStore.RefData.Change>();
            DataStore.RefData.Change cred = new DataStore.RefData.Change("Identity", localCred.AccessToken);
            difs.Add(cred);

            return new MessageSegment(mUserId, "SynchronizationService", SegmentType.Identity, SegmentStatus.New, true, true, difs, ActionType.Create, DateTime.MinValue);
        }

        void IPostingStrategy.Shutdown()
        {
            //flush anything left at shutdown
            mTimer.Change(0, 0);

            // The timer call above fires the callback once, straight away. Completing the buffer
            // then flows down the chain, the batch block emits any remaining segments as a last
            // batch, and the wait returns once that file is written.
            mBuffer.Complete();
            mWriteBlock.Completion.Wait();
        }

        private string BuildFilePath()
        {
            // The random Guid name keeps files apart, and FileMode.CreateNew throws rather than
            // overwriting a file that already exists.
            string fileName = $"{Guid.NewGuid()}.{FILE_EXTENSION}";

            // The packager reads the outbound queue from MessageSegment's folder.
            return Path.Combine(MessageSegment.BuildDirectory(MessageSegment.DIR_OUTBOUND_CHANGES), fileName);
        }

        private void WriteToFile(IEnumerable<MessageSegment> segments)
        {
            // Each file holds one serialized segment per line, with the identity segment as the
            // first line when one is available.
            using (var stream = new FileStream(BuildFilePath(), FileMode.CreateNew))
            using (var writer = new StreamWriter(stream))
            {
                //create the identity segment
                var identity = CreateIdentitySegment();
                if (identity != null)
                    writer.WriteLine(MessageSegment.Serialize(identity));

                foreach (var segment in segments)
                {
                    //currently there is no compositing happening in the client again there could be
                    writer.WriteLine(MessageSegment.Serialize(segment));
                }
                writer.Close();
            }
        }
    }
}
