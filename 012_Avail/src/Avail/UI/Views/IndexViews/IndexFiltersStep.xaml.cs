using System.Windows.Controls;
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
    }
}
