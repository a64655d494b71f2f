/*
 * Modal notice that binds a view name and an existing sheet name from its own properties. OK
 * closes it with a true result, the only result it sets.
 */
using AVAIL.UI.Core.Controls;
using System.Windows;

namespace Avail.RevitPlugin.UI.Views
{
    /// <summary>
    /// Interaction logic for ExistingViewOnSheetAlertView.xaml
    /// </summary>
    public partial class ExistingViewOnSheetAlertView : DialogBase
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
        /// Takes the view name before the sheet name. Both are written to the backing fields ahead
        /// of DataContext, so the bindings read them on first evaluation.
        /// </summary>
        public ExistingViewOnSheetAlertView(string viewName, string existingSheet)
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
