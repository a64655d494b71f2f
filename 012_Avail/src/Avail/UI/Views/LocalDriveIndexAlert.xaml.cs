/*
 * Confirmation dialog: OK sets DialogResult to true and Cancel sets it to false, and both close
 * it. A checkbox's state is copied into IndexAlert for the caller to read after the dialog closes.
 */
using System.Windows;
using System.Windows.Controls;
using Avail.UI.Controls;

namespace Avail.UI.Views
{
    public partial class LocalDriveIndexAlert : DialogBase
    {
        /// <summary>
        /// Stays false unless the checkbox is checked.
        /// </summary>
        bool mAlertIndex = false;
        public LocalDriveIndexAlert()
        {
            InitializeComponent();
        }
        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            this.Close();
        }

        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            this.Close();
        }
        public bool IndexAlert
        {
            get { return mAlertIndex; }
            set { mAlertIndex = value; }
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            Handler(sender as CheckBox);
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            Handler(sender as CheckBox);
        }
        
        private void Handler(CheckBox cb)
        {
            // Both Checked and Unchecked route here, so IndexAlert follows each toggle.
            bool flag = cb.IsChecked.Value;
            IndexAlert = flag;
        }
    }
}
