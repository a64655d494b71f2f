/*
 * Modal notice that shows an existing sheet name bound from its own property and closes with a
 * true result on OK.
 */
using AVAIL.UI.Core.Controls;
using System;
using System.Windows;

namespace Avail.RevitPlugin.UI.Views
{
    /// <summary>
    /// Interaction logic for DuplicateSheetOpenAlertView.xaml
    /// </summary>
    public partial class DuplicateSheetOpenAlertView : DialogBase
    {
        private string _existingSheetName;

        public string ExistingSheetName
        {
            get => _existingSheetName;
            set { Set(ref _existingSheetName, value); }
        }

        public DuplicateSheetOpenAlertView(string existingSheet)
        {
            InitializeComponent();
            // Assigned before DataContext so the name is already in place when the bindings first
            // read it.
            _existingSheetName = existingSheet;
            DataContext = this;
            this.Topmost = true;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void Window_Deactivated(object sender, EventArgs e)
        {
            // Casts the sender to Window and restores Topmost whenever the window is deactivated,
            // so it stays above other windows.
            var win = (Window)sender;
            win.Topmost = true;
        }
    }
}
