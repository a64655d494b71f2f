/*
 * A modal alert that shows an existing sheet name next to a new sheet name and closes with a true
 * result when OK is pressed. The window is its own binding source and pushes itself back on top
 * whenever it loses activation.
 */
using AVAIL.UI.Core.Controls;
using System;
using System.Windows;

namespace Avail.RevitPlugin.UI.Views
{
    /// <summary>
    /// Interaction logic for DuplicateSheetAlertView.xaml
    /// </summary>
    public partial class DuplicateSheetAlertView: DialogBase
    {
        private string _existingSheetName;
        public string ExistingSheetName
        {
            get => _existingSheetName;
            set => Set(ref _existingSheetName, value);
        }

        private string _newSheetName;
        public string NewSheetName
        {
            get => _newSheetName;
            set => Set(ref _newSheetName, value);
        }

        public DuplicateSheetAlertView(string existingSheet, string newSheet)
        {
            InitializeComponent();
            // Both names go straight into the fields before DataContext is assigned, so the
            // bindings read them when the window becomes its own context.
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
        /// Topmost is set again on every deactivation; the cast throws if the event comes from
        /// something other than a Window.
        /// </summary>
        private void Window_Deactivated(object sender, EventArgs e)
        {
            var window = (Window)sender;
            window.Topmost = true;
        }
    }
}
