/*
 * Name-entry dialog that closes with a true result only once nameBox holds non-whitespace text,
 * showing WarningText until then; Cancel closes with false.
 */
using System.Windows;
using System.Windows.Controls;
using Avail.UI.Controls;
using Avail.UI.ViewModels;

namespace Avail.UI.Views
{
    public partial class SimpleCreateDialog : DialogBase
    {
        public SimpleCreateDialog()
        {
            InitializeComponent();
        }

        public SimpleCreateDialog(SimpleCreateViewModel viewModel)
        {
            InitializeComponent();
            this.DataContext = viewModel;
        }
        /// <summary>
        /// A blank or whitespace-only name keeps the dialog open and shows the warning; Hidden,
        /// unlike Collapsed, keeps the text's layout space reserved.
        /// </summary>
        private void CreateButton_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(nameBox.Text))
            {
                WarningText.Visibility = Visibility.Visible;
            }
            else
            {
                WarningText.Visibility = Visibility.Hidden;
                this.DialogResult = true;
                this.Close();
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        /// <summary>
        /// Updates the warning on every keystroke, so it appears as soon as the box is emptied.
        /// </summary>
        private void nameBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if(string.IsNullOrWhiteSpace(nameBox.Text))
            {
                WarningText.Visibility = Visibility.Visible;
            }
            else
            {
                WarningText.Visibility = Visibility.Hidden;
            }
        }
    }
}
