/*
 * A topmost modal alert that shows a view name and an existing sheet name, using the window as its
 * own binding source, and closes with a true result on OK.
 */
using AVAIL.UI.Core.Controls;
using System.Windows;

namespace Avail.RevitPlugin.UI.Views
{
    /// <summary>
    /// Interaction logic for ExistingViewOnCurrentSheetAlertView.xaml
    /// </summary>
    public partial class ExistingViewOnCurrentSheetAlertView: DialogBase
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
        /// The view name comes first and the sheet name second; both are strings, so swapped
        /// arguments still compile but show each name in the other's place.
        /// </summary>
        public ExistingViewOnCurrentSheetAlertView(string viewName, string existingSheet)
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
