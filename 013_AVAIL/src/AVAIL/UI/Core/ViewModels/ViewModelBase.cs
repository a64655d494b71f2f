/*
 * Base view model holding busy and loading flags that raise change notifications through the
 * inherited Set, and following the dispose pattern: Dispose() runs Dispose(true) and skips
 * finalization, while the finalizer runs Dispose(false).
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Common.Logging;
using AVAIL.UI.Core;

namespace AVAIL.UI.Core.ViewModels
{
    public class ViewModelBase : ObservableObject, IViewModel, System.IDisposable
    {
        protected static readonly ILog LOG = LogManager.GetLogger("Avail.UI");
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

        public ViewModelBase() { }

        ~ViewModelBase()
        {
            Dispose(false);
        }

        protected bool SetObject<T>(
            ref T field,
            T newValue = default,
            [CallerMemberName] string propertyName = null)
        {
            // A change is taken when the values differ or when they are different references, so a
            // reference-type instance equal to the old one is still stored and notified.
            if (!EqualityComparer<T>.Default.Equals(field, newValue)
                || (object)field != (object)newValue)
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
            System.GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool isDisposing)
        {
            // Only the first call sets the flag; repeat calls return early.
            if (_isDisposed)
            {
                return;
            }
            else
            {
                _isDisposed = true;
            }
        }
    }
}
