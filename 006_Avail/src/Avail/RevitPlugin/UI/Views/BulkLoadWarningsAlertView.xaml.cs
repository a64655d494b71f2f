/*
 * Modal dialog shown before a bulk load that lets the user show all warnings, ignore them all, or
 * cancel. After it closes, callers read IgnoreErrors and IsCancelled alongside the dialog result.
 * The view binds to itself and opens centered and on top.
 */
using AVAIL.UI.Core.Controls;
using System.Windows;

namespace Avail.RevitPlugin.UI.Views
{
    public partial class BulkLoadWarningsAlertView : DialogBase
    {
        private bool _isCancelled;
        public bool IsCancelled { get => _isCancelled; set => Set(ref _isCancelled, value); }
        private bool _ignoreErrors;
        public bool IgnoreErrors { get => _ignoreErrors; set => Set(ref _ignoreErrors, value); }
        public BulkLoadWarningsAlertView()
        {
            InitializeComponent();
            DataContext = this;

            WindowStartupLocation = WindowStartupLocation.CenterScreen;

            Topmost = true;
        }

        private void ShowAllButton_Click(object sender, RoutedEventArgs e)
        {
            IgnoreErrors = false;
            // Show All and Ignore All both close the dialog with true, so only IgnoreErrors tells
            // them apart.
            DialogResult = true;
        }

        private void IgnoreAllButton_Click(object sender, RoutedEventArgs e)
        {
            IgnoreErrors = true;
            DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // IsCancelled separates an explicit Cancel from closing the window, which leaves it
            // false.
            IsCancelled = true;
            DialogResult = false;
        }
    }
}
