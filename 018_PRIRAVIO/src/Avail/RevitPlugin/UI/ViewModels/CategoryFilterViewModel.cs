using AVAIL.UI.Core.ViewModels;

namespace Avail.RevitPlugin.UI.ViewModels
{
    /// <summary>
    /// One category in the navigator's category filter; selected categories narrow the list to
    /// items whose category contains the name.
    /// </summary>
    public class CategoryFilterViewModel : ListableViewModelBase
    {
        private string _name;

        public CategoryFilterViewModel(string name)
        {
            _name = name;
        }

        public string Name
        {
            get => _name;
            set => Set(ref _name, value);
        }
    }
}
