/*
 * A topmost modal alert that shows a view name and the sheet it already sits on, using the window
 * as its binding source, and closes with a true result on OK.
 */
using AVAIL.UI.Core.Controls;
using System.Windows;

namespace Avail.RevitPlugin.UI.Views
{
    /// <summary>
    /// Interaction logic for MoveExistingViewOnSheetAlertView.xaml
    /// </summary>
    public partial class MoveExistingViewOnSheetAlertView: DialogBase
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
        /// The view name comes first and the sheet name second; both are stored before DataContext
        /// is assigned, so the first binding pass reads them.
        /// </summary>
        public MoveExistingViewOnSheetAlertView(string viewName, string existingSheet)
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
