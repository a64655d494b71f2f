using System.Windows.Controls;

namespace Avail.UI.Views
{
    /// <summary>
    /// Which channel groups each add-in application searches (full view).
    /// </summary>
    public partial class ManageApplicationsView : UserControl, IView
    {
        public ManageApplicationsView()
        {
            InitializeComponent();
        }
    }
}
