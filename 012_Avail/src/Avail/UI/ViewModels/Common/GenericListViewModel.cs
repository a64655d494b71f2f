/*
 * Gives a view model a bindable list of ObservableObject models and a selected item. Both setters
 * go through the base class's Set with the property's name. Items stays null until a caller
 * assigns it.
 */
using System.Collections.ObjectModel;
using Avail.UI.Models;

namespace Avail.UI.ViewModels.Common
{
    public class GenericListViewModel<TModel> : ViewModelBase where TModel : ObservableObject
    {
        private ObservableCollection<TModel> _items;
        private TModel _selectedItem;

        public ObservableCollection<TModel> Items
        {
            get => _items;
            set => Set(ref _items, value, nameof(Items));
        }

        public TModel SelectedItem
        {
            get { return _selectedItem; }
            set { Set(ref _selectedItem, value, nameof(SelectedItem)); }
        }
    }
}
