using System.Windows.Controls;

namespace Avail.UI.Views
{
    /// <summary>
    /// The status bar at the foot of the main window: the current job message and job count.
    /// </summary>
    public partial class StatusBarView : UserControl, IView
    {
        public StatusBarView()
        {
            InitializeComponent();
        }
    }
}
