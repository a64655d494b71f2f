/*
 * Dialog with a download button. The button opens the download web page with the shell and then
 * closes the dialog whether or not the launch worked.
 */
using AVAIL.UI.Core.Controls;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

namespace Avail.RevitPlugin.UI.Views
{
  public partial class AvailNotInstalledView : DialogBase
  {
    public AvailNotInstalledView()
    {
      InitializeComponent();
    }

    private void DownloadButton_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        Process.Start(new ProcessStartInfo("https://app.contenthub.example"));
        e.Handled = true;
      }
      catch (Exception ex)
      {
        LOG.Error($"Error navigating to contenthub.example: {ex}");
      }
      finally
      {
        // Runs after success or failure, so a failed launch never leaves the dialog open.
        Close();
      }
    }
  }
}
