/*
 * Modal notice that binds a view name and an existing sheet name from its own properties and
 * closes with a true result when OK is clicked.
 */
using AVAIL.UI.Core.Controls;
using System.Windows;

namespace Avail.RevitPlugin.UI.Views
{
    /// <summary>
    /// Interaction logic for ExistingViewOnCurrentSheetAlertView.xaml
    /// </summary>
    public partial class ExistingViewOnCurrentSheetAlertView : DialogBase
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
        /// Parameters arrive view first and sheet second, the reverse of the property order.
        /// Swapping them at a call site would show each name in the other's place.
        /// </summary>
        public ExistingViewOnCurrentSheetAlertView(string viewName, string existingSheet)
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
