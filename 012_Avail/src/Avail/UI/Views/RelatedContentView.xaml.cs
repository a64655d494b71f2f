using System.Windows.Controls;

namespace Avail.UI.Views
{
    /// <summary>
    /// The related content side panel.
    /// </summary>
    public partial class RelatedContentView : UserControl, IView
    {
        public RelatedContentView()
        {
            InitializeComponent();
        }
    }
}
