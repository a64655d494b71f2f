using System.Threading;
using System.Threading.Tasks;

namespace AVAIL.Elements.Infrastructure
{
    /// <summary>
    /// Thread-safe first-in first-out queue whose DequeueAsync waits until an item is there.
    /// </summary>
    public class ConcurrentQueue<T>
    {
        private readonly System.Collections.Concurrent.ConcurrentQueue<T> _items = new System.Collections.Concurrent.ConcurrentQueue<T>();
        private readonly SemaphoreSlim _available = new SemaphoreSlim(0);

        public void Enqueue(T item)
        {
            _items.Enqueue(item);
            _available.Release();
        }

        /// <summary>
        /// Returns the oldest item, waiting for one if the queue is empty; cancelling the token
        /// throws OperationCanceledException.
        /// </summary>
        public async Task<T> DequeueAsync(CancellationToken cancellationToken = default)
        {
            while (true)
            {
                await _available.WaitAsync(cancellationToken);
                if (_items.TryDequeue(out var item))
                    return item;
            }
        }

        public void Clear()
        {
            while (_items.TryDequeue(out _))
                _available.Wait(0);
        }
    }
}
