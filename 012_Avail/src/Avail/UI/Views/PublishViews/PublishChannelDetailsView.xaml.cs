using System.Windows.Controls;

namespace Avail.UI.Views.PublishViews
{
    /// <summary>
    /// Interaction logic for PublishChannelDetailsView.xaml
    /// </summary>
    public partial class PublishChannelDetailsView : UserControl
    {
        public PublishChannelDetailsView()
        {
            InitializeComponent();
        }
    }
}
