using System.Windows.Controls;

namespace Avail.UI.Views.SidePanelViews
{
    /// <summary>
    /// Interaction logic for ContentPreviewView.xaml
    /// </summary>
    public partial class ContentPreviewView : UserControl, IView
    {
        public ContentPreviewView()
        {
            InitializeComponent();
        }
    }
}
