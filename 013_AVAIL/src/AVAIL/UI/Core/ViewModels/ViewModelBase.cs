using System;
using System.Runtime.CompilerServices;
using Common.Logging;

namespace AVAIL.UI.Core.ViewModels
{
    public class ViewModelBase : ObservableObject, IViewModel, IDisposable
    {
        protected static readonly ILog LOG = LogManager.GetLogger("AVAIL.UI.Core");
        private bool _isDisposed;
        private bool _isBusy;
        private bool _isLoading;

        public virtual bool IsBusy
        {
            get => _isBusy;
            set => Set(ref _isBusy, value);
        }

        public virtual bool IsLoading
        {
            get => _isLoading;
            set => Set(ref _isLoading, value);
        }

        ~ViewModelBase()
        {
            Dispose(false);
        }

        /// <summary>
        /// Unlike Set, this also stores and notifies when a different instance compares equal.
        /// </summary>
        protected bool SetObject<T>(ref T field, T newValue = default, [CallerMemberName] string propertyName = null)
        {
            if (!ReferenceEquals(field, newValue))
            {
                field = newValue;
                NotifyPropertyChanged(propertyName);
                return true;
            }
            return false;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool isDisposing)
        {
            if (_isDisposed)
            {
                return;
            }
            _isDisposed = true;
        }
    }
}
