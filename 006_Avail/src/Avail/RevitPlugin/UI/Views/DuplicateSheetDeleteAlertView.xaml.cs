/*
 * Modal that asks what to do about an existing sheet: replace it, duplicate it, or skip it. The
 * caller reads DuplicateOption after the dialog closes. Replace and Duplicate close with true, and
 * Skip closes with false.
 */
using AVAIL.UI.Core.Controls;
using System.Windows;

namespace Avail.RevitPlugin.UI.Views
{
    public partial class DuplicateSheetDeleteAlertView : DialogBase
    {
        public DuplicateOption DuplicateOption { get; set; }

        private string _existingSheetName;
        public string ExistingSheetName { get => _existingSheetName; set => Set(ref _existingSheetName, value); }

        public DuplicateSheetDeleteAlertView(string existingSheet)
        {
            InitializeComponent();
            _existingSheetName = existingSheet;
            // Skip is the default, so closing the window without pressing a button still leaves
            // Skip as the choice.
            DuplicateOption = DuplicateOption.Skip;
            DataContext = this;            
            Topmost = true;
        }

        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            // The Delete button maps to Replace.
            DuplicateOption = DuplicateOption.Replace;
            DialogResult = true;
        }

        private void DuplicateButton_Click(object sender, RoutedEventArgs e)
        {
            DuplicateOption = DuplicateOption.Duplicate;
            DialogResult = true;
        }

        private void SkipButton_Click(object sender, RoutedEventArgs e)
        {
            DuplicateOption = DuplicateOption.Skip;
            DialogResult = false;
        }
    }
}
