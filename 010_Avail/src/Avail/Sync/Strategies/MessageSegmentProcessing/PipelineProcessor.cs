/*
 * Builds the pipeline's final action block. That block takes each batch of segments and passes
 * them to the regular segment processor one at a time, counting them so that a failure can report
 * the position of the failed segment.
 */
using Avail.Sync.ChangeSegments;
using Avail.Sync.DataStore.RefData;
using System;
using System.Collections.Generic;
using System.Threading.Tasks.Dataflow;
using Avail.Sync.Extensions;
using Common.Logging;

namespace Avail.Sync.Strategies.MessageSegmentProcessing
{
    internal class PipelineProcessor
    {
        /// <summary>
        /// Static count of segments started, shared by every instance; only
        /// MessageSegmentProcessorPipeline.Flush resets it, so it spans all batches of a session.
        /// </summary>
        public static int Iterator { get; set; }

        internal ISegmentProcessor RegularProcessor { get; private set; }

        internal ISegmentProcessor TransactionProcessor { get; private set; }

        protected readonly ILog LOG = LogManager.GetLogger("Priravio.Sync");

        internal PipelineProcessor(ISegmentProcessor regularProcessor, ISegmentProcessor transactionProcessor)
        {
            RegularProcessor = regularProcessor;
            TransactionProcessor = transactionProcessor;
        }

        public static ActionBlock<IEnumerable<MessageSegment>> BuildBlock(ISegmentProcessor regularProcessor, ISegmentProcessor transactionProcessor)
        {
            var messageSegmentBlock =
                new ActionBlock<IEnumerable<MessageSegment>>(
                    new PipelineProcessor(regularProcessor, transactionProcessor).ProcessMessageSegments);
            return messageSegmentBlock;
        }

        /// <summary>
        /// Default ActionBlock options process one batch at a time, so segments reach the processor
        /// in the order they were sent.
        /// </summary>
        private void ProcessMessageSegments(IEnumerable<MessageSegment> inSegments)
        {
            try
            {
                foreach (MessageSegment e in inSegments)
                {
                    Iterator++;
                    RegularProcessor.ProcessSegments(new List<MessageSegment> { e });
                }
            }
            catch (Exception ex)
            {
                // Iterator is incremented before processing, so it gives the 1-based position of
                // the failing segment; the 5th segment of the second 1000-segment batch reports
                // 1005. Rethrowing faults the action block, which then stops taking batches.
                var trackingEx =
                    new Exception(string.Format("Error processing Segment at: {0}", Iterator), ex);
                LOG.Error(trackingEx);
                throw trackingEx;
            }
        }
    }
}
