/*
 * Pairs a display name with the BoolQueryField it filters on. The two-argument constructor writes
 * the name field directly, so no change notification is raised while the object is built.
 */
using AVAIL.Infrastructure.Models;
using System.Windows;

namespace Avail.UI.ViewModels
{
    public class CategoryFilterViewModel : ListableViewModelBase
    {
        private string _name;

        public CategoryFilterViewModel() { }

        public string Name
        {
            get { return _name; }
            set
            {
                Set(ref _name, value);
            }
        }

        public BoolQueryField BoolQueryField { get; set; }

        public CategoryFilterViewModel(string name, BoolQueryField boolQueryField) : this()
        {
            _name = name;
            BoolQueryField = boolQueryField;
        }
    }
}
