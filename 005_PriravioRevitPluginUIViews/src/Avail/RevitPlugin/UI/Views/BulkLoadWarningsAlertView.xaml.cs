/*
 * Modal prompt shown after bulk-load warnings. The three button handlers set IsCancelled or
 * IgnoreErrors and then close the window through DialogResult, and the caller reads those flags
 * afterwards. The window binds to itself and opens centred and topmost.
 */
using Avail.RevitPlugin.UI.Handlers;
using AVAIL.UI.Core.Controls;

namespace Avail.RevitPlugin.UI.Views
{
    /// <summary>
    /// Interaction logic for BulkLoadWarningsAlertView.xaml
    /// </summary>
    public partial class BulkLoadWarningsAlertView : DialogBase
    {
        private bool _isCancelled = false;
        private bool _ignoreErrors = false;

        /// <summary>
        /// Only the cancel handler sets this. Closing the window any other way leaves it false,
        /// while ShowDialog still returns false.
        /// </summary>
        public bool IsCancelled
        {
            get => _isCancelled;
            set { Set(ref _isCancelled, value); }
        }

        public bool IgnoreErrors
        {
            get => _ignoreErrors;
            set { Set(ref _ignoreErrors, value); }
        }

        public BulkLoadWarningsAlertView()
        {
            InitializeComponent();
            DataContext = this;
            WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            this.Topmost = true;
        }

        private void ShowAllButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Show-all and ignore-all both return true from ShowDialog, so IgnoreErrors is the
            // only thing that tells them apart.
            this.IgnoreErrors = false;
            this.DialogResult = true;
        }

        private void IgnoreAllButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.IgnoreErrors = true;
            this.DialogResult = true;
        }

        private void CancelButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.IsCancelled = true;
            this.DialogResult = false;
        }
    }
}
