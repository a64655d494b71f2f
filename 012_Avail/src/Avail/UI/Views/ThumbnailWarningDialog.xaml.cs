/*
 * Warning dialog over a PublishWarningDialogViewModel with a link that opens in the system's
 * default handler and a single OK button that closes with a true result.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Navigation;
using Avail.UI.Controls;
using Avail.UI.ViewModels;

namespace Avail.UI.Views
{
    public partial class ThumbnailWarningDialog : DialogBase
    {
        public ThumbnailWarningDialog()
        {
            InitializeComponent();
        }

        public ThumbnailWarningDialog(PublishWarningDialogViewModel vm)
        {
            InitializeComponent();
            this.DataContext = vm;
        }

        
        /// <summary>
        /// UseShellExecute lets the operating system open the URI with its registered handler,
        /// since a URL is not an executable.
        /// </summary>
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(new ProcessStartInfo(e.Uri.ToString()) { UseShellExecute = true });
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult =  true;
            this.Close();
        }


    }
}
