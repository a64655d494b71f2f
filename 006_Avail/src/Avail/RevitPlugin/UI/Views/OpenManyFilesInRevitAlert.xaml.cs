/*
 * Warning modal with a check box whose state is copied into OpenFileAlert, and an OK button that
 * closes it with true. The checked and unchecked events both route through Handler, so the
 * property follows every toggle.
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
        /// This setter raises no change notification and is written only by Handler.
        /// </summary>
        public bool OpenFileAlert { get => _openFileAlert; set => _openFileAlert = value; }

        public OpenManyFilesInRevitAlert()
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
                Handler(cb);
        }
        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            if (sender is CheckBox cb)
                Handler(cb);
        }
        private void Handler(CheckBox cb)
        {
            // GetValueOrDefault turns an indeterminate (null) check state into false.
            bool newValue_AsBoolean = cb.IsChecked.GetValueOrDefault();
            OpenFileAlert = newValue_AsBoolean;
        }
    }
}
