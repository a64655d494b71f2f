/*
 * Modal notice with an OK button and a checkbox whose state is copied into OpenFileAlert, which
 * the caller can read after the dialog closes. Unlike the other alerts it sets no DataContext.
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
        private bool _openFileAlert;
        /// <summary>
        /// Plain field-backed property that starts false and is not routed through the base Set
        /// helper.
        /// </summary>
        public bool OpenFileAlert { get => _openFileAlert; set => _openFileAlert = value; }

        public OpenManyFilesInRevitAlert()
        {
            InitializeComponent();
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            this.Topmost = true;
        }
        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox cb = sender as CheckBox;
            if (cb != null)
                Handler(cb);
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            CheckBox cb = sender as CheckBox;
            if (cb != null)
                Handler(cb);
        }

        private void Handler(CheckBox cb)
        {
            // An indeterminate checkbox (IsChecked null) counts as false. Both the checked and
            // unchecked events come here, so the property tracks the latest state.
            bool isChecked = cb.IsChecked ?? false;

            OpenFileAlert = isChecked;
        }
    }
}
