/*
 * Holds one selection flag, stored through the inherited Set helper.
 */
namespace AVAIL.UI.Core.ViewModels
{
    public class ListableViewModelBase : ViewModelBase
    {
        private bool _isSelected;
        public bool IsSelected
        {
            get { return _isSelected; }
            set { Set(ref _isSelected, value); }
        }
    }
}
