using AVAIL.UI.Core;
using AVAIL.UI.Core.Controls;
using System.Windows;

namespace Avail.RevitPlugin.UI.Views
{
    /// <summary>
    /// Interaction logic for ConsumeContentAlert.xaml
    /// </summary>
    public partial class ConsumeContentAlert : DialogBase
    {
        /// <summary>
        /// Unlike the other alerts this one closes without setting DialogResult, so ShowDialog
        /// returns false.
        /// </summary>
        public ConsumeContentAlert()
        {
            InitializeComponent();
            Topmost = true;
        }

        /// <summary>
        /// Closes the dialog window
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
