using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace AVAIL.UI.Core.ViewModels
{
    /// <summary>
    /// Base for bindable objects: Set stores a value and raises PropertyChanged only when the value
    /// changed.
    /// </summary>
    public class ObservableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Returns true when the field was changed; an equal value leaves the field and raises
        /// nothing.
        /// </summary>
        protected bool Set<T>(ref T field, T newValue, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, newValue))
            {
                return false;
            }

            field = newValue;
            NotifyPropertyChanged(propertyName);
            return true;
        }

        public void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Tells bindings that every property may have changed (an empty property name).
        /// </summary>
        public void NotifyChanges()
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
        }
    }
}
