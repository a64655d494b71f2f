/*
 * Modal notice that binds a view name and a sheet name from its own properties. Its OK button is
 * the only place it sets a result, and that result is true.
 */
using AVAIL.UI.Core.Controls;
using System.Windows;

namespace Avail.RevitPlugin.UI.Views
{
    /// <summary>
    /// Interaction logic for MoveExistingViewOnSheetAlertView.xaml
    /// </summary>
    public partial class MoveExistingViewOnSheetAlertView : DialogBase
    {
        private string _existingSheetName;
        private string _viewName;

        public string ExistingSheetName
        {
            get => _existingSheetName;
            set { Set(ref _existingSheetName, value); }
        }

        public string ViewName
        {
            get => _viewName;
            set { Set(ref _viewName, value); }
        }

        /// <summary>
        /// The view name comes first and the sheet name second. Both fill the backing fields before
        /// DataContext is set, so the first binding pass shows them.
        /// </summary>
        public MoveExistingViewOnSheetAlertView(string viewName, string existingSheet)
        {
            InitializeComponent();
            _viewName = viewName;
            _existingSheetName = existingSheet;
            DataContext = this;
            this.Topmost = true;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
    }
}
