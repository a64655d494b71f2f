/*
 * Extension methods linking TPL Dataflow blocks so faults travel both ways: PropagateCompletion
 * carries the source's completion or fault forward, and a continuation faults the source when the
 * target faults.
 */
using System;
using System.Threading.Tasks.Dataflow;
using System.Threading.Tasks;

namespace Avail.Sync.Extensions
{
    public static class BufferBlock
    {
        public static IDisposable PropagatingLinkTo<T>(this ISourceBlock<T> source, ITargetBlock<T> target)
        {
            // Registered before linking; the new exception keeps only the target's message, not
            // its stack or inner exceptions.
            target.Completion.ContinueWith(t => source.Fault(new Exception(t.Exception.Message)), TaskContinuationOptions.OnlyOnFaulted);
            return source.LinkTo(target, new DataflowLinkOptions { PropagateCompletion = true });
        }

        public static IDisposable PropagatingLinkTo<T>(this ISourceBlock<T> source, ITargetBlock<T> target, Predicate<T> predicate)
        {
            target.Completion.ContinueWith(t => source.Fault(new Exception(t.Exception.Message)), TaskContinuationOptions.OnlyOnFaulted);
            return source.LinkTo(target, new DataflowLinkOptions { PropagateCompletion = true }, predicate);
        }
    }
}
