using System.Windows.Controls;

namespace Avail.UI.Views.PublishViews
{
    /// <summary>
    /// Interaction logic for PublishWait.xaml
    /// </summary>
    public partial class PublishWait : UserControl
    {
        public PublishWait()
        {
            InitializeComponent();
        }
    }
}
