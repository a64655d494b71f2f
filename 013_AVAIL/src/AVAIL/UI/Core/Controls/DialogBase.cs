using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using Common.Logging;

namespace AVAIL.UI.Core.Controls
{
    /// <summary>
    /// Base window for dialogs that bind to their own properties: Set stores a value and raises
    /// PropertyChanged only when it changed.
    /// </summary>
    public class DialogBase : Window, INotifyPropertyChanged
    {
        protected static readonly ILog LOG = LogManager.GetLogger("AVAIL.UI.Core");

        public event PropertyChangedEventHandler PropertyChanged;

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

        public void NotifyChanges()
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
        }
    }
}
