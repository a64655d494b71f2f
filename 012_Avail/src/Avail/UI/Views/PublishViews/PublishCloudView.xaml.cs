using System.Windows.Controls;

namespace Avail.UI.Views.PublishViews
{
    /// <summary>
    /// Interaction logic for PublishCloudView.xaml
    /// </summary>
    public partial class PublishCloudView : UserControl
    {
        public PublishCloudView()
        {
            InitializeComponent();
        }
    }
}
