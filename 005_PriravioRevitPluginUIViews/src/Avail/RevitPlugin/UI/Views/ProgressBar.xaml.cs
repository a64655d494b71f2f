/*
 * Progress window that opens centred. Its closing is vetoed while the shared ProgressBarHandler
 * reports the work as incomplete and refuses to cancel.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Interop;

namespace Avail.RevitPlugin.UI.Views;

/// <summary>
/// Interaction logic for ProgressBar.xaml
/// </summary>
public partial class ProgressBar
{
    public ProgressBar()
    {
        InitializeComponent();
        WindowStartupLocation = WindowStartupLocation.CenterScreen;
    }
    private void Window_Loaded(object sender, RoutedEventArgs e)
    {

    }
    private void Window_Closing(object sender, CancelEventArgs e)
    {
        // Cancel is called only while IsComplete is false. If it returns false, the close is
        // cancelled and the window stays open.
        if (!Handlers.ProgressBarHandler.Instance.IsComplete && !Handlers.ProgressBarHandler.Instance.Cancel())
            e.Cancel = true;
    }
}
