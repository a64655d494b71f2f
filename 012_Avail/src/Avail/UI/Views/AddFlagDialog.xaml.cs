using Avail.UI.Controls;
using Avail.UI.ViewModels;
using System.Windows;

namespace Avail.UI.Views
{
    /// <summary>
    /// Interaction logic for AddFlagDialog.xaml
    /// </summary>
    public partial class AddFlagDialog : DialogBase
    {
        public FlagViewModel Flag { get; set; }

        public AddFlagDialog()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The flag is both exposed to the caller and bound as DataContext, so edits to the comment
        /// go straight into it.
        /// </summary>
        public AddFlagDialog(FlagViewModel flag)
        {
            this.InitializeComponent();
            this.Flag = flag;
            this.DataContext = Flag;
        }

        #region Event Handlers

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Cancel wipes any typed comment, so the caller's flag does not keep a discarded
            // comment.
            this.Flag.CommentText = string.Empty;
            this.DialogResult = false;
            this.Close();
        }

        #endregion Event Handlers
	}
}
