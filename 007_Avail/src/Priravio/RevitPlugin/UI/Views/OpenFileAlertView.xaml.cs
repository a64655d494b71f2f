/*
 * A modal alert whose checkbox state is mirrored into OpenFileAlert, which the caller can read
 * after the dialog closes; OK closes it with a true result. The window is centred on its owner and
 * kept topmost.
 */
using Avail.RevitPlugin.UI.Handlers;
using AVAIL.UI.Core.Controls;
using System.Windows;
using System.Windows.Controls;

namespace Avail.RevitPlugin.UI.Views
{
    public partial class OpenFileAlertView: DialogBase
    {
        #region Constructors
        /// <summary>
        /// Starts false and follows the checkbox through Handler; the plain setter raises no change
        /// notification, so nothing bound to it would refresh.
        /// </summary>
        private bool mOpenFileAlert;

        public bool OpenFileAlert
        {
            get { return mOpenFileAlert; }
            set { mOpenFileAlert = value; }
        }
        
        public OpenFileAlertView()
        {
            InitializeComponent();
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Topmost = true;
        }
        #endregion

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        /// <summary>
        /// A sender that is not a CheckBox is ignored, so the stored value stays as it was.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            var cb = sender as CheckBox;
            if (cb != null)
                Handler(cb);
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            var cb = sender as CheckBox;
            if (cb != null)
                Handler(cb);
        }

        /// <summary>
        /// IsChecked is nullable, and GetValueOrDefault turns the indeterminate state, null, into
        /// false.
        /// </summary>
        private void Handler(CheckBox cb)
        {
            bool val = cb.IsChecked.GetValueOrDefault();
            OpenFileAlert = val;
        }
    }
}
