using System.Windows;

namespace Avail.UI.Views
{
    /// <summary>
    /// Interaction logic for SidePanelCloseAlert.xaml
    /// </summary>
    public partial class SidePanelCloseAlert : DialogBase
    {
        public SidePanelCloseAlert()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
