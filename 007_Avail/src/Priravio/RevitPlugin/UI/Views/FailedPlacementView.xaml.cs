/*
 * A modal alert that names a family, centred on its owner and kept topmost, and closes with a true
 * result on OK.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using AVAIL.UI.Core.Controls;
using System.Windows;

namespace Avail.RevitPlugin.UI.Views
{
    /// <summary>
    /// Interaction logic for FailedPlacementView.xaml
    /// </summary>
    public partial class FailedPlacementView: DialogBase
    {
        private string _familyName;
        public string FamilyName
        {
            get => _familyName;
            set => Set(ref _familyName, value);
        }

        public FailedPlacementView()
        {
            InitializeComponent();
            DataContext = this;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Topmost = true;
        }
        /// <summary>
        /// This overload runs the parameterless constructor first, so DataContext is already the
        /// window when FamilyName is set through its property and the binding picks up the value.
        /// </summary>
        public FailedPlacementView(string familyName)
            : this()
        {
            FamilyName = familyName;
        }
        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
