/*
 * A modal alert naming a family; it is centred on its owner, kept topmost and bound to itself, and
 * OK closes it with a true result.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using AVAIL.UI.Core.Controls;
using System.Windows;

namespace Avail.RevitPlugin.UI.Views
{
    /// <summary>
    /// Interaction logic for FamilyExistsAlertView.xaml
    /// </summary>
    public partial class FamilyExistsAlertView: DialogBase
    {
        private string _familyName;

        public string FamilyName
        {
            get => _familyName;
            set => Set(ref _familyName, value);
        }

        /// <summary>
        /// The name goes straight into the field before DataContext is set, so the binding reads it
        /// when the window becomes its own context.
        /// </summary>
        public FamilyExistsAlertView(string familyName)
        {
            InitializeComponent();
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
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
