using System.Collections.ObjectModel;

namespace Avail.UI.ViewModels
{
    /// <summary>
    /// A tab that lists items under its header, one of which can be the current one.
    /// </summary>
    public class TabItemListViewModel<T> : TabItemViewModel where T : class
    {
        private ObservableCollection<T> _headerList = new ObservableCollection<T>();
        private T _currentSelectedItem;

        public TabItemListViewModel(string icon, string text) : base(icon, text)
        {
        }

        public ObservableCollection<T> HeaderList
        {
            get => _headerList;
            set => Set(ref _headerList, value);
        }

        public T CurrentSelectedItem
        {
            get => _currentSelectedItem;
            set => Set(ref _currentSelectedItem, value);
        }

        /// <summary>
        /// Releases what the listed items hold; the base keeps them.
        /// </summary>
        public virtual void DisposeHeaderList()
        {
        }
    }
}
