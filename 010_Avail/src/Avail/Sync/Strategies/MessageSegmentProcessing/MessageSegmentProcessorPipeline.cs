/*
 * Wires a three-stage TPL Dataflow pipeline. Segments sent one at a time go into an unbounded
 * buffer, are grouped into batches of up to 1000, and each batch goes to an action block that runs
 * the segment processors. Callers push with ProcessMessageSegment and then call Flush once to
 * complete the input and wait for every queued segment, after which the buffer declines further
 * sends.
 */
using Avail.Sync.ChangeSegments;
using Avail.Sync.DataStore.RefData;
using Avail.Sync.Extensions;
using Common.Logging;
using System;
using System.Collections.Generic;
using System.Threading.Tasks.Dataflow;

namespace Avail.Sync.Strategies.MessageSegmentProcessing
{
    // Bootstrapper
    internal class MessageSegmentProcessorPipeline
    {
        #region fields

        protected readonly ILog LOG = LogManager.GetLogger("Priravio.Sync");
        private BufferBlock<MessageSegment> _messageSegmentBufferBlock;
        private BatchBlock<MessageSegment> _messageSegmentBatchBlock;
        private ActionBlock<IEnumerable<MessageSegment>> _messageSegmentProcessor;
        private ISegmentProcessor _regProcessor;
        private ISegmentProcessor _transProcessor;
        #endregion fields

        public MessageSegmentProcessorPipeline(ISegmentProcessor regProcessor, ISegmentProcessor transProcessor)
        {
            _regProcessor = regProcessor;
            _transProcessor = transProcessor;
            BuildPipeline();
            LinkPipeline();
        }

        public void BuildPipeline()
        {
            _messageSegmentBufferBlock = PipelineInput.BuildBufferBlock();
            _messageSegmentBatchBlock = PipelineInput.BuildBatchBlock();
            _messageSegmentProcessor = PipelineProcessor.BuildBlock(_regProcessor, _transProcessor);
        }

        private void LinkPipeline()
        {
            _messageSegmentBufferBlock.PropagatingLinkTo(_messageSegmentBatchBlock);
            _messageSegmentBatchBlock.PropagatingLinkTo(_messageSegmentProcessor);
        }

        public void ProcessMessageSegment(MessageSegment msgSegment)
        {
            // Waiting on SendAsync makes the call return only after the buffer has accepted or
            // declined the segment.
            _messageSegmentBufferBlock.SendAsync(msgSegment).Wait();
        }

        public void Flush()
        {
            try
            {
                LOG.DebugFormat("Flushing MessageSegmentProcessorPipeline");
                // Completion is signalled on the buffer block only, so waiting on the action block
                // depends on the links passing completion through the batch block, which also
                // releases a final partial batch.
                _messageSegmentBufferBlock.Complete();
                _messageSegmentProcessor.Completion.Wait();
                // Iterator is static, so resetting it here restarts the count for the next
                // pipeline; the reset is skipped when the wait throws.
                PipelineProcessor.Iterator = 0;
            }
            catch (AggregateException ex)
            {
                LOG.Error(ex);
                // Wait wraps the faulted block's exception in an AggregateException, and the inner
                // exception, which carries the segment position from PipelineProcessor, is
                // rethrown.
                throw ex.InnerException;
            }
        }
    }
}
