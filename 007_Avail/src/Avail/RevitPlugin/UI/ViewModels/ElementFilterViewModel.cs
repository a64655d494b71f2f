/*
 * Describes one entry in an element filter list: a display name, the item type it stands for, a
 * sort position, visibility and selection flags, and a list of item types. The full constructor
 * writes the fields directly, so it raises no change notifications; the parameterless one leaves
 * the item visible, unselected and with an empty type list.
 */
using System;
using System.Collections.Generic;
using Avail.RevitPlugin.UI.Enums;
using AVAIL.UI.Core.ViewModels;

namespace Avail.RevitPlugin.UI.ViewModels
{
    public class ElementFilterViewModel : ListableViewModelBase
    {
        public ElementFilterViewModel()
        {

        }

        public ElementFilterViewModel(string name, ItemType type, int sort, List<ItemType> _itemTypes)
        {
            _typeName = name;
            _type = type;
            _types = _itemTypes;
            _sort = sort;
        }

        #region Properties

        private ItemType _type;
        private string _typeName;
        private bool _isVisible = true;
        private bool _isSelected;
        private int _sort;
        private List<ItemType> _types = new List<ItemType>();

        public string TypeName
        {
            get { return _typeName; }
            set { Set(ref _typeName, value); }
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            set { Set(ref _isVisible, value); }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { Set(ref _isSelected, value); }
        }

        public int Sort
        {
            get { return _sort; }
            set { Set(ref _sort, value); }
        }

        /// <summary>
        /// Read-only property whose list is the one passed to the constructor, held by reference,
        /// so later changes to that list show here.
        /// </summary>
        public List<ItemType> Types
        {
            get { return _types; }
        }

        public ItemType Type
        {
            get { return _type; }
            set { Set(ref _type, value); }
        }

        #endregion
    }
}
