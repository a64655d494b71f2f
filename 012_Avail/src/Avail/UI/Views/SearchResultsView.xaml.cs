using Avail.UI.Interfaces;
using System.Windows.Controls;

namespace Avail.UI.Views
{
    /// <summary>
    /// Interaction logic for SearchResultsView.xaml
    /// </summary>
    public partial class SearchResultsView : UserControl, IView
    {
        /// <summary>
        /// Code-behind holds no logic; the view is driven entirely by its XAML bindings.
        /// </summary>
        public SearchResultsView()
        {
            InitializeComponent();
        }
    }
}
