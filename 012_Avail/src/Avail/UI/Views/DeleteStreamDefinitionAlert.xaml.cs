using Avail.UI.Controls;
using System.Windows;
using System.Windows.Interop;

namespace Avail.UI.Views
{
	/// <summary>
	/// Interaction logic for DeleteStreamDefinitionAlert.xaml
	/// </summary>
	public partial class DeleteStreamDefinitionAlert : DialogBase
	{
        #region Construction

        /// <summary>
        /// Initialize a new instance of DeleteStreamDefinitionAlert
        /// </summary>
        public DeleteStreamDefinitionAlert()
		{
			this.InitializeComponent();
		}

		#endregion Construction

		#region Event Handlers

		/// <summary>
		/// Setting DialogResult to true is what tells the caller that deletion was confirmed.
		/// </summary>
		private void OkButton_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult = true;
			this.Close();
		}

		private void CancelButton_Click(object sender, RoutedEventArgs e)
		{
			// False means cancelled, so the caller keeps the definition.
			this.DialogResult = false;
			this.Close();
		}
		#endregion Event Handlers
	}
}
