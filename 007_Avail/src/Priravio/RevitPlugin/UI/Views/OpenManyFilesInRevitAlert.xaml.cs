/*
 * A topmost modal alert, centred on its owner, that copies its checkbox state into OpenFileAlert
 * for the caller to read after the window closes; OK closes it with a true result.
 */
using AVAIL.UI.Core.Controls;
using System.Windows;
using System.Windows.Controls;

namespace Avail.RevitPlugin.UI.Views
{
    /// <summary>
    /// Interaction logic for OpenManyFilesInRevitAlert.xaml
    /// </summary>
    public partial class OpenManyFilesInRevitAlert : DialogBase
    {
        #region Constructors
        /// <summary>
        /// Holds false until the checkbox is toggled, because a bool field starts at its default
        /// value.
        /// </summary>
        private bool _openFileAlert;

        public bool OpenFileAlert
        {
            get { return _openFileAlert; }
            set { _openFileAlert = value; }
        }
        public OpenManyFilesInRevitAlert()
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
        /// Checked and Unchecked share Handler, so the property follows the box in both directions;
        /// a sender that is not a CheckBox is ignored.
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
        /// A null IsChecked, the indeterminate state, is stored as false.
        /// </summary>
        private void Handler(CheckBox cb)
        {
            bool val = cb.IsChecked.GetValueOrDefault();
            OpenFileAlert = val;
        }
    }
}
