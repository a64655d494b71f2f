/*
 * Event data carrying the pipeline item that finished; only same-assembly code can reassign it.
 */
using System;

namespace Avail.Stream
{
    public class PipelineItemFinishedEventArgs : EventArgs
    {
        public IPipelineItem item { get; internal set; }

        public PipelineItemFinishedEventArgs(IPipelineItem item)
        {
            this.item = item;
        }
    }

}
