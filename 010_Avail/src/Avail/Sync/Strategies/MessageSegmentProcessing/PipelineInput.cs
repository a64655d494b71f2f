/*
 * Builds the two entry blocks of the segment pipeline: an unbounded buffer that takes segments one
 * at a time, and a batch block that groups them into arrays of 1000.
 */
using Avail.Sync.DataStore.RefData;
using System.Threading.Tasks.Dataflow;

namespace Avail.Sync.Strategies.MessageSegmentProcessing
{
    internal class PipelineInput
    {
        internal PipelineInput()
        {
        }

        public static BufferBlock<MessageSegment> BuildBufferBlock()
        {
            var bufferBlock =
                new BufferBlock<MessageSegment>(new DataflowBlockOptions
                                                {
                                                    NameFormat = "MessageSegmentProcessing.BufferBlock"
                                                });
            return bufferBlock;
        }

        public static BatchBlock<MessageSegment> BuildBatchBlock()
        {
            // BoundedCapacity equals the batch size, so the batch block holds at most one batch in
            // progress and further segments wait in the buffer block.
            var dataFlowOptions = new GroupingDataflowBlockOptions
                                  {
                                      BoundedCapacity = 1000,
                                      NameFormat = "MessageSegmentProcessing.BatchBlock"
                                  };
            // Once completed, the batch block still emits a final batch of fewer than 1000
            // segments.
            var batchBlock =
                new BatchBlock<MessageSegment>(
                    1000,
                    dataFlowOptions);
            return batchBlock;
        }
    }
}
