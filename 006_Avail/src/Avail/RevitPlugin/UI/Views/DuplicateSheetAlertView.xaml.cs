/*
 * Informational modal that shows an existing sheet name next to a new sheet name and closes with
 * true when OK is pressed.
 */
using AVAIL.UI.Core.Controls;
using System;
using System.Windows;

namespace Avail.RevitPlugin.UI.Views
{
    public partial class DuplicateSheetAlertView : DialogBase
    {
        private string _existingSheetName;
        public string ExistingSheetName { get => _existingSheetName; set => Set(ref _existingSheetName, value); }
        private string _newSheetName;
        public string NewSheetName { get => _newSheetName; set => Set(ref _newSheetName, value); }

        public DuplicateSheetAlertView(string existingSheet, string newSheet)
        {
            InitializeComponent();

            // The backing fields are set before DataContext, so the first binding pass already
            // sees both names.
            _existingSheetName = existingSheet;
            _newSheetName = newSheet;
            DataContext = this;

            Topmost = true;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        /// <summary>
        /// Topmost is set again each time the window loses activation, so the alert stays above
        /// other windows.
        /// </summary>
        private void Window_Deactivated(object sender, EventArgs e)
        {
            ((Window)sender).Topmost = true;
        }
    }
}
