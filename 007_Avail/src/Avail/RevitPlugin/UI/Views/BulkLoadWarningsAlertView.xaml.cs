/*
 * A three-way warnings prompt. "Show all" and "Ignore all" both close the dialog with DialogResult
 * true and differ only in IgnoreErrors. Cancel sets IsCancelled and closes with DialogResult
 * false, so callers can tell a cancel apart from either accept choice.
 */
using AVAIL.UI.Core.Controls;
using System.Windows;

namespace Avail.RevitPlugin.UI.Views
{
    /// <summary>
    /// Interaction logic for BulkLoadWarningsAlertView.xaml
    /// </summary>
    public partial class BulkLoadWarningsAlertView : DialogBase
    {
        private bool _isCancelled;
        public bool IsCancelled
        {
            get => _isCancelled;
            set => Set(ref _isCancelled, value);
        }

        private bool _ignoreErrors;
        public bool IgnoreErrors
        {
            get => _ignoreErrors;
            set => Set(ref _ignoreErrors, value);
        }


        public BulkLoadWarningsAlertView()
        {
            InitializeComponent();
            DataContext = this;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Topmost = true;
        }

        private void ShowAllButton_Click(object sender, RoutedEventArgs e)
        {
            // IgnoreErrors is reset to false explicitly, so a value set earlier on this instance
            // cannot carry over into a "show all" result.
            IgnoreErrors = false;
            DialogResult = true;
        }

        private void IgnoreAllButton_Click(object sender, RoutedEventArgs e)
        {
            IgnoreErrors = true;
            DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            IsCancelled = true;
            DialogResult = false;
        }
    }
}
