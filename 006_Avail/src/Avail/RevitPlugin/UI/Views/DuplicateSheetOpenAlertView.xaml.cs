/*
 * Acknowledge-only modal that names an existing sheet and closes with true when OK is pressed.
 */
using AVAIL.UI.Core.Controls;
using System;
using System.Windows;

namespace Avail.RevitPlugin.UI.Views
{
    public partial class DuplicateSheetOpenAlertView : DialogBase
    {
        private string _existingSheetName;
        public string ExistingSheetName { get => _existingSheetName; set => Set(ref _existingSheetName, value); }

        public DuplicateSheetOpenAlertView(string existingSheet)
        {
            InitializeComponent();

            // The field is set before DataContext so the bound name appears when the window first
            // renders.
            _existingSheetName = existingSheet;
            DataContext = this;

            Topmost = true;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        /// <summary>
        /// Restores Topmost on deactivation so the alert stays above other windows until it is
        /// dismissed.
        /// </summary>
        private void Window_Deactivated(object sender, EventArgs e)
        {
            ((Window)sender).Topmost = true;
        }
    }
}
