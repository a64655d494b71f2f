using System.Windows.Controls;
using System.Windows.Input;
using Avail.UI.Interfaces;

namespace Avail.UI.Views.IndexViews
{
    /// <summary>
    /// The filter page of a wizard: the inclusion and exclusion filter groups.
    /// </summary>
    public partial class IndexFiltersStep : UserControl
    {
        public IndexFiltersStep(IFiltersStepViewModel vm)
        {
            InitializeComponent();
            DataContext = vm;
        }

        /// <summary>
        /// A press anywhere in a group selects it first, so its buttons act on that group.
        /// </summary>
        private void FilterGroup_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ((ListBoxItem)sender).IsSelected = true;
        }
    }
}
