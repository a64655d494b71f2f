/*
 * Topmost alert dialog centred on the screen. The OK button sets DialogResult to true. Every check
 * or uncheck of the checkbox is copied into OpenFileAlert, so the caller can read the user's
 * choice after the dialog returns.
 */
using AVAIL.UI.Core.Controls;
using System.Windows;
using System.Windows.Controls;

namespace Avail.RevitPlugin.UI.Views
{
    /// <summary>
    /// Interaction logic for documents with extra content alert
    /// </summary>
    public partial class OpenFileAlertView : DialogBase
    {
        private bool mOpenFileAlert;
        public bool OpenFileAlert { get => mOpenFileAlert; set => mOpenFileAlert = value; }

        public OpenFileAlertView()
        {
            InitializeComponent();

            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Topmost = true;
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (sender is CheckBox cb)
            {
                Handler(cb);
            }
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            if (sender is CheckBox cb)
            {
                Handler(cb);
            }
        }

        /// <summary>
        /// An indeterminate checkbox, where IsChecked is null, is stored as false.
        /// </summary>
        private void Handler(CheckBox cb)
        {
            bool value = cb.IsChecked.GetValueOrDefault();

            OpenFileAlert = value;
        }
    }
}
