/*
 * Shows a Revit upgrade notice whose single OK button closes it with DialogResult true.
 */
using AVAIL.UI.Core.Controls;
using System.Windows;
using System.Windows.Controls;

namespace Avail.RevitPlugin.UI.Views
{
    /// <summary>
    /// Interaction logic for UpgradeRevitAlertView.xaml
    /// </summary>
    public partial class UpgradeRevitAlertView : DialogBase
    {
        public UpgradeRevitAlertView()
        {
            InitializeComponent();
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            // DialogResult is set before Close, so a ShowDialog caller receives true.
            this.DialogResult = true;
            this.Close();
        }
    }
}
