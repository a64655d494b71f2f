using System.Windows.Controls;

namespace Avail.UI.Views.PublishViews
{
    /// <summary>
    /// Interaction logic for PublishErrors.xaml
    /// </summary>
    public partial class PublishErrors : UserControl
    {
        public PublishErrors()
        {
            InitializeComponent();
        }
    }
}
