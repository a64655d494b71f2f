/*
 * Informational dialog whose single OK button closes it.
 */
using Avail.UI.Controls;
using System.Windows;

namespace Avail.UI.Views
{
    /// <summary>
    /// Interaction logic for ResyncingContentAlert.xaml
    /// </summary>
    public partial class ResyncingContentAlert : DialogBase
    {
        public ResyncingContentAlert()
        {
            InitializeComponent();
        }

        /// <summary>
        /// DialogResult is not set here, so it closes without an explicit true or false result.
        /// </summary>
        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

    }
}
