/*
 * A modal alert naming one existing sheet; OK closes it with a true result, and the window raises
 * itself to the top again whenever it is deactivated.
 */
using AVAIL.UI.Core.Controls;
using System;
using System.Windows;

namespace Avail.RevitPlugin.UI.Views
{
    /// <summary>
    /// Interaction logic for DuplicateSheetOpenAlertView.xaml
    /// </summary>
    public partial class DuplicateSheetOpenAlertView: DialogBase
    {
        private string _existingSheetName;
        public string ExistingSheetName
        {
            get => _existingSheetName;
            set => Set(ref _existingSheetName, value);
        }

        public DuplicateSheetOpenAlertView(string existingSheet)
        {
            InitializeComponent();
            // The name is stored before DataContext points at the window itself, so the binding
            // sees it as soon as the context is set.
            _existingSheetName = existingSheet;
            DataContext = this;
            Topmost = true;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
        private void Window_Deactivated(object sender, EventArgs e)
        {
            var window = (Window)sender;
            window.Topmost = true;
        }
    }
}
