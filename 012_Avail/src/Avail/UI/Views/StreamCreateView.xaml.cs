using System.Windows.Controls;

namespace Avail.UI.Views
{
    /// <summary>
    /// Creating or editing a stream definition (full view).
    /// </summary>
    public partial class StreamCreateView : UserControl, IView
    {
        public StreamCreateView()
        {
            InitializeComponent();
        }
    }
}
