/*
 * Shows an upgrade notice with an OK button that sets DialogResult to true. When the dialog was
 * opened with ShowDialog, setting DialogResult also closes it.
 */
using AVAIL.UI.Core.Controls;
using System.Windows;
using System.Windows.Controls;

namespace Avail.RevitPlugin.UI.Views
{
    /// <summary>
    /// Interaction logic for UpgradeAlertView.xaml
    /// </summary>
    public partial class UpgradeAlertView : DialogBase
    {
        public UpgradeAlertView()
        {
            InitializeComponent();
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
    }
}
