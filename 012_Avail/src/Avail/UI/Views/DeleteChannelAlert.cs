/*
 * Confirmation dialog for deleting a channel, showing the channel name through bindings to itself.
 * OK closes it with a true result and Cancel with false, which the caller reads to decide.
 */
using Avail.UI.Controls;
using System.Windows;
using System.Windows.Controls;

namespace Avail.UI.Views
{
    /// <summary>
    /// Interaction logic for DeleteChannelAlert.xaml
    /// </summary>
    public partial class DeleteChannelAlert : DialogBase
    {
       private string _channelName;

        public DeleteChannelAlert()
        {
            InitializeComponent();
        }

        public DeleteChannelAlert(string channelName)
        {
             InitializeComponent();
             // The dialog is its own binding source, so XAML reads ChannelName from it.
             this.DataContext = this;
             this.ChannelName = channelName;
       
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            this.Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            this.Close();
        }

        /// <summary>
        /// Plain property with no change notification, so its value should be assigned before the
        /// dialog is shown.
        /// </summary>
        public string ChannelName
        {
            get { return _channelName; }
            set { _channelName = value; }
        }


    }
}
