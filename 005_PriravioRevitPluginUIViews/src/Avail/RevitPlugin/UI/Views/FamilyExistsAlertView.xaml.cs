/*
 * Modal notice that shows a family name bound from its own FamilyName property, opens centred and
 * topmost, and closes with a true result on OK.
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

        public string FamilyName
        {
            get => _familyName;
            set { Set(ref _familyName, value); }
        }

        public FamilyExistsAlertView(string familyName)
        {
            InitializeComponent();
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // Written to the backing field before DataContext is assigned, so the name is present
            // when the bindings first evaluate.
            _familyName = familyName;
            DataContext = this;
            this.Topmost = true;
        }
        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
    }
}
