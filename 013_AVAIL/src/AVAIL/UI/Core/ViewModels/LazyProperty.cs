using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;

namespace AVAIL.UI.Core.ViewModels
{
    /// <summary>
    /// A value loaded on first read. Value returns the default until the loader finishes, then
    /// raises PropertyChanged for Value so bindings pick up the loaded value. CancelLoading cancels
    /// the token given to the loader.
    /// </summary>
    public class LazyProperty<T> : INotifyPropertyChanged
    {
        private static readonly ILog LOG = LogManager.GetLogger("AVAIL.UI.Core");

        private readonly Func<CancellationToken, Task<T>> _loader;
        private readonly CancellationTokenSource _cancellation = new CancellationTokenSource();
        private readonly object _lock = new object();
        private T _value;
        private bool _isLoading;

        public LazyProperty(Func<CancellationToken, Task<T>> loader, T defaultValue = default)
        {
            _loader = loader;
            _value = defaultValue;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsLoaded { get; private set; }

        public T Value
        {
            get
            {
                StartLoading();
                return _value;
            }
            set
            {
                SetLoaded(value);
            }
        }

        public void CancelLoading()
        {
            _cancellation.Cancel();
        }

        private void StartLoading()
        {
            lock (_lock)
            {
                if (_isLoading || IsLoaded || _loader == null || _cancellation.IsCancellationRequested)
                {
                    return;
                }
                _isLoading = true;
            }

            Task<T> task;
            try
            {
                task = _loader(_cancellation.Token);
            }
            catch (Exception e)
            {
                LOG.Error(e);
                lock (_lock)
                {
                    _isLoading = false;
                }
                return;
            }

            task.ContinueWith(t =>
            {
                lock (_lock)
                {
                    _isLoading = false;
                }
                if (t.IsFaulted)
                {
                    LOG.Error(t.Exception);
                    return;
                }
                if (t.IsCanceled || _cancellation.IsCancellationRequested)
                {
                    return;
                }
                SetLoaded(t.Result);
            }, TaskScheduler.Default);
        }

        private void SetLoaded(T value)
        {
            _value = value;
            IsLoaded = true;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value)));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsLoaded)));
        }
    }
}
