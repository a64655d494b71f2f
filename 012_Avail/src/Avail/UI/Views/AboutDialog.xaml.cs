using System.Diagnostics;
using System.Windows;
using System.Windows.Navigation;

namespace Avail.UI.Views
{
	/// <summary>
	/// Interaction logic for AboutDialog.xaml
	/// </summary>
	public partial class AboutDialog : DialogBase
	{
        public AboutDialog()
		{
			this.InitializeComponent();
        }

        /// <summary>
        /// The view model becomes the binding source for the displayed product information.
        /// </summary>
        public AboutDialog(ViewModels.AboutViewModel vm)
        {
            this.InitializeComponent();
            this.DataContext = vm;
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// Opens the link target with the shell, which normally means the default browser, rather
        /// than navigating inside the dialog.
        /// </summary>
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            var hyperlink = sender as System.Windows.Documents.Hyperlink;
            Process.Start(hyperlink.NavigateUri.ToString());
        }
    }
}
