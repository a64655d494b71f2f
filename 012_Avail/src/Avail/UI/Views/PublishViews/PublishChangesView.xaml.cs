using System.Windows.Controls;

namespace Avail.UI.Views.PublishViews
{
    /// <summary>
    /// Interaction logic for PublishChangesView.xaml
    /// </summary>
    public partial class PublishChangesView : UserControl
    {
        public PublishChangesView()
        {
            InitializeComponent();
        }
    }
}
