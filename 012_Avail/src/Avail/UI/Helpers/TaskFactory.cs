using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace Avail.UI.Helpers
{
    /// <summary>
    /// Runs work on the UI thread one item at a time, in the order it was queued. A failed or
    /// cancelled item fails only its own task; the items after it still run.
    /// </summary>
    public class TaskFactory
    {
        private readonly object _lock = new object();
        private Task _uiQueue = Task.CompletedTask;

        public static TaskFactory Instance { get; } = new TaskFactory();

        /// <summary>
        /// The action gets the UI thread's synchronization context and the token.
        /// </summary>
        public Task StartNewUIQueued(Action<SynchronizationContext, CancellationToken> action, CancellationToken cancellationToken = default)
        {
            lock (_lock)
            {
                var next = _uiQueue.ContinueWith(_ => RunOnUI(action, cancellationToken), CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.Default).Unwrap();
                _uiQueue = next;
                return next;
            }
        }

        private static Task RunOnUI(Action<SynchronizationContext, CancellationToken> action, CancellationToken cancellationToken)
        {
            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                action(SynchronizationContext.Current, cancellationToken);
                return Task.CompletedTask;
            }
            return dispatcher.InvokeAsync(() => action(SynchronizationContext.Current, cancellationToken)).Task;
        }
    }
}
