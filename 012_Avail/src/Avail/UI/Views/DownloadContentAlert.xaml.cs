using Avail.UI.Commands;
using Avail.UI.Controls;
using System.Windows;

namespace Avail.UI.Views
{
	/// <summary>
	/// Interaction logic for DownloadContentAlert.xaml
	/// </summary>
	public partial class DownloadContentAlert : DialogBase
	{
		public DownloadContentAlert()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// Both buttons just close the window, leaving DialogResult unset, so the caller cannot
		/// tell which one was pressed.
		/// </summary>
		private void propertiesButton_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}

		private void okButton_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}
	}
}
