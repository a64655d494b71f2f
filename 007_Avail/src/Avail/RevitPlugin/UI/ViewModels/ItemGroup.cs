/*
 * Holds an id, a name and an expanded flag for one group; each setter goes through the base Set,
 * so bound views are notified of changes.
 */
using AVAIL.UI.Core.ViewModels;

namespace Avail.RevitPlugin.UI.ViewModels
{
    public class ItemGroup : ViewModelBase
    {
        private int _id;
        private string _name;
        private bool _isExpanded;

        public int Id
        {
            get { return _id; }
            set { Set(ref _id, value); }
        }

        public string Name
        {
            get { return _name; }
            set { Set(ref _name, value); }
        }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set { Set(ref _isExpanded, value); }
        }
    }
}
