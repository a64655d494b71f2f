/*
 * Acknowledge-only modal that shows a view name and the sheet it already sits on, and closes with
 * true on OK.
 */
using AVAIL.UI.Core.Controls;
using System.Windows;

namespace Avail.RevitPlugin.UI.Views
{
    public partial class ExistingViewOnSheetAlertView : DialogBase
    {
        private string _existingSheetName;
        public string ExistingSheetName { get => _existingSheetName; set => Set(ref _existingSheetName, value); }
        private string _viewName;
        public string ViewName { get => _viewName; set => Set(ref _viewName, value); }

        public ExistingViewOnSheetAlertView(string viewName, string existingSheet)
        {
            // The constructor argument order is view first and then sheet, matching the field
            // assignments below.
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
