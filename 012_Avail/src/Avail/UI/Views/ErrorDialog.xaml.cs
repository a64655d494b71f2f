using System.Windows;
using Avail.UI.Controls;

namespace Avail.UI.Views
{
	/// <summary>
	/// Interaction logic for ErrorDialog.xaml
	/// </summary>
	public partial class ErrorDialog : DialogBase
	{
		public ErrorDialog()
		{
			InitializeComponent();
        }

        /// <summary>
        /// The view model supplies the error content through bindings.
        /// </summary>
        public ErrorDialog(ViewModels.ErrorDialogViewModel vm)
        {
            InitializeComponent();
            this.DataContext = vm;
        }

        /// <summary>
        /// The only way out through a button; it always reports true.
        /// </summary>
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

    }
}
