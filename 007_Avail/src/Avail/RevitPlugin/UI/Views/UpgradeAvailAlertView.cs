/*
 * Shows an upgrade notice in which both buttons close the dialog with DialogResult true. Learn
 * More also opens the product web page.
 */
using AVAIL.UI.Core.Controls;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

namespace Avail.RevitPlugin.UI.Views
{
    /// <summary>
    /// Interaction logic for UpgradeAvailAlertView.xaml
    /// </summary>
    public partial class UpgradeAvailAlertView : DialogBase
    {
        public UpgradeAvailAlertView()
        {
            InitializeComponent();
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult=true;
            this.Close();
        }

        private void LearnMoreButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
            // UseShellExecute hands the URL to the shell, so the default browser opens it. The
            // browser starts only after the dialog has been told to close.
            Process.Start(new ProcessStartInfo
            {
                FileName = "https://www.product-site.example",
                UseShellExecute = true
            });
        }
    }
}
