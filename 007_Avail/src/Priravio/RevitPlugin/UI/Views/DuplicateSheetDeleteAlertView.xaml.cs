/*
 * A modal choice dialog for a sheet name that already exists, reporting the user's pick through
 * DuplicateOption, a Revit enum, as well as through DialogResult. Delete maps to Replace and
 * Duplicate maps to Duplicate, both with a true result, while Skip gives false.
 */
using Autodesk.Revit.DB;
using AVAIL.UI.Core.Controls;
using System.Windows;

namespace Avail.RevitPlugin.UI.Views
{
    /// <summary>
    /// Interaction logic for DuplicateSheetDeleteAlertView.xaml
    /// </summary>
    public partial class DuplicateSheetDeleteAlertView: DialogBase
    {
        private string _existingSheetName;
        public string ExistingSheetName
        {
            get => _existingSheetName;
            set => Set(ref _existingSheetName, value);
        }

        public DuplicateOption DuplicateOption { get; set; }

        public DuplicateSheetDeleteAlertView(string existingSheet)
        {
            InitializeComponent();
            _existingSheetName = existingSheet;
            // Skip is the default, so a caller that reads DuplicateOption after the window is
            // closed without any button press still gets Skip.
            DuplicateOption = DuplicateOption.Skip;
            DataContext = this;
            Topmost = true;
        }

        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            DuplicateOption = DuplicateOption.Replace;
            DialogResult = true;
        }
        private void DuplicateButton_Click(object sender, RoutedEventArgs e)
        {
            DuplicateOption = DuplicateOption.Duplicate;
            DialogResult = true;
        }

        /// <summary>
        /// Skip is set again explicitly, so the option always matches the false result even if
        /// another value was assigned before.
        /// </summary>
        private void SkipButton_Click(object sender, RoutedEventArgs e)
        {
            DuplicateOption = DuplicateOption.Skip;
            DialogResult = false;
        }
    }
}
