/*
 * Shows a view name together with the sheet it already sits on, in a topmost modal window that is
 * its own binding source and closes with a true result on OK.
 */
using Autodesk.Revit.DB;
using AVAIL.UI.Core.Controls;
using System.Windows;

namespace Avail.RevitPlugin.UI.Views
{
    /// <summary>
    /// Interaction logic for ExistingViewOnSheetAlertView.xaml
    /// </summary>
    public partial class ExistingViewOnSheetAlertView: DialogBase
    {
        private string _existingSheetName;
        public string ExistingSheetName
        {
            get => _existingSheetName;
            set => Set(ref _existingSheetName, value);
        }

        private string _viewName;
        public string ViewName
        {
            get => _viewName;
            set => Set(ref _viewName, value);
        }

        /// <summary>
        /// The argument order is view name, then sheet name; the two strings are told apart only by
        /// position, so a swapped call still compiles.
        /// </summary>
        public ExistingViewOnSheetAlertView(string viewName, string existingSheet)
        {
            InitializeComponent();
            _viewName = viewName;
            _existingSheetName = existingSheet;
            DataContext = this;
            Topmost = true;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
