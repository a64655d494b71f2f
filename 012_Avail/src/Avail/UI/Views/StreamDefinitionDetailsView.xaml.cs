using System.Windows.Controls;

namespace Avail.UI.Views
{
    /// <summary>
    /// Details of the selected stream definition (side panel).
    /// </summary>
    public partial class StreamDefinitionDetailsView : UserControl, IView
    {
        public StreamDefinitionDetailsView()
        {
            InitializeComponent();
        }
    }
}
