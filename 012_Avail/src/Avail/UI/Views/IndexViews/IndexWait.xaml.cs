using System.Windows.Controls;

namespace Avail.UI.Views.IndexViews
{
    /// <summary>
    /// The page the index wizard shows while it loads.
    /// </summary>
    public partial class IndexWait : UserControl
    {
        public IndexWait()
        {
            InitializeComponent();
        }
    }
}
