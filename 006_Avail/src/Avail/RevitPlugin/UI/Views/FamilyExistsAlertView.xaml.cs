/*
 * Acknowledge-only modal that names a family and closes with true when OK is pressed. It opens
 * centered on screen and stays on top.
 */
using AVAIL.UI.Core.Controls;
using System.Windows;

namespace Avail.RevitPlugin.UI.Views
{
    /// <summary>
    /// Interaction logic for FamilyExistsAlertView.xaml
    /// </summary>
    public partial class FamilyExistsAlertView : DialogBase
    {
        private string _familyName;
        public string FamilyName { get => _familyName; set => Set(ref _familyName, value); }

        public FamilyExistsAlertView(string familyName)
        {
            InitializeComponent();

            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // The name is stored before DataContext is set, so the bound text is present when the
            // window first renders.
            _familyName = familyName;
            DataContext = this;

            Topmost = true;
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
