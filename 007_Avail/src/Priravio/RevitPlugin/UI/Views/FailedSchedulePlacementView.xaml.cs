/*
 * A topmost modal alert with no bound data and no DataContext; its one handler closes it with a
 * true result when OK is pressed.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using AVAIL.UI.Core.Controls;
using System.Windows;

namespace Avail.RevitPlugin.UI.Views
{
    /// <summary>
    /// Interaction logic for FailedSchedulePlacementView.xaml
    /// </summary>
    public partial class FailedSchedulePlacementView: DialogBase
    {
        public FailedSchedulePlacementView()
        {
            InitializeComponent();
            Topmost = true;
        }
        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
