/*
 * Centered progress window whose closing depends on the shared ProgressBarHandler instance, so the
 * user cannot simply dismiss unfinished work.
 */
using System.Windows;
using System.Windows.Controls;

namespace Avail.RevitPlugin.UI.Views
{
    /// <summary>
    /// Interaction logic for ProgressBar.xaml
    /// </summary>

    public partial class ProgressBar : AVAIL.UI.Core.Controls.DialogBase
    {
        public ProgressBar()
        {
            InitializeComponent();

            WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)        {        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // While work is incomplete, closing first asks the handler to cancel. If Cancel
            // returns false, the close is cancelled and the window stays open. Once IsComplete is
            // true, the window closes without a check.
            if (!Avail.RevitPlugin.UI.Handlers.ProgressBarHandler.Instance.IsComplete)
            {
                if (!Avail.RevitPlugin.UI.Handlers.ProgressBarHandler.Instance.Cancel())
                    e.Cancel = true;
            }
        }
    }
}
