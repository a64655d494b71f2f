/*
 * Modal notice that shows an existing sheet name and a new sheet name bound from its own
 * properties, and closes with a true result on OK.
 */
using AVAIL.UI.Core.Controls;
using System;
using System.Windows;

namespace Avail.RevitPlugin.UI.Views
{
    /// <summary>
    /// Interaction logic for DuplicateSheetAlertView.xaml
    /// </summary>
    public partial class DuplicateSheetAlertView : DialogBase
    {
        private string _existingSheetName;
        private string _newSheetName;

        public string ExistingSheetName
        {
            get => _existingSheetName;
            set { Set(ref _existingSheetName, value); }
        }

        public string NewSheetName
        {
            get => _newSheetName;
            set { Set(ref _newSheetName, value); }
        }

        public DuplicateSheetAlertView(string existingSheet, string newSheet)
        {
            InitializeComponent();
            // The backing fields are filled before DataContext is assigned, so the first binding
            // pass already reads both names.
            _existingSheetName = existingSheet;
            _newSheetName = newSheet;
            DataContext = this;
            this.Topmost = true;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        /// <summary>
        /// Each time the window loses activation it is made topmost again, which keeps it above
        /// other windows until it is dismissed.
        /// </summary>
        private void Window_Deactivated(object sender, EventArgs e)
        {
            var win = (Window)sender;
            win.Topmost = true;
        }
    }
}
