/*
 * Confirmation dialog showing an ErrorDialogViewModel: OK closes with a true result and Cancel
 * with false, which ShowDialog returns to callers such as RelatedContentCategoryView.
 */
using System.Windows;
using Avail.UI.Controls;
using Avail.UI.ViewModels;

namespace Avail.UI.Views
{
    public partial class WarningDialog : DialogBase
    {
        public WarningDialog()
        {
            InitializeComponent();
        }

        public WarningDialog(ErrorDialogViewModel vm)
        {
            InitializeComponent();
            this.DataContext = vm;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
    }
}
