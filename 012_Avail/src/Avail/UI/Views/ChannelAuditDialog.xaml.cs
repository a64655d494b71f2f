using System.Windows;
using Avail.UI.Models;
using Avail.UI.ViewModels;

namespace Avail.UI.Views
{
    /// <summary>
    /// Runs the channel audit and lets the user choose what to do with the broken content found:
    /// tag it or move it. OK ends the dialog with true.
    /// </summary>
    public partial class ChannelAuditDialog : DialogBase
    {
        public ChannelAuditDialog(ChannelAuditViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }

        private void TagRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            ((ChannelAuditViewModel)DataContext).Action = ChannelAction.Tag;
        }

        private void MoveRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            ((ChannelAuditViewModel)DataContext).Action = ChannelAction.Move;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
