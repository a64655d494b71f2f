/*
 * Modal three-way choice about an existing sheet. The caller reads DuplicateOption after the
 * dialog closes: Replace and Duplicate return true, and Skip returns false.
 */
using AVAIL.UI.Core.Controls;
using System.Windows;

namespace Avail.RevitPlugin.UI.Views
{
    /// <summary>
    /// Interaction logic for DuplicateSheetDeleteAlertView.xaml
    /// </summary>
    public partial class DuplicateSheetDeleteAlertView : DialogBase
    {
        private string _existingSheetName;

        /// <summary>
        /// Plain auto-property, not routed through the base Set helper. The constructor sets it to
        /// Skip, so closing the window without pressing a button also yields Skip.
        /// </summary>
        public DuplicateOption DuplicateOption { get; set; }
        public string ExistingSheetName
        {
            get => _existingSheetName;
            set { Set(ref _existingSheetName, value); }
        }

        public DuplicateSheetDeleteAlertView(string existingSheet)
        {
            InitializeComponent();
            _existingSheetName = existingSheet;
            DuplicateOption = DuplicateOption.Skip;
            DataContext = this;
            this.Topmost = true;
        }

        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            DuplicateOption = DuplicateOption.Replace;
            this.DialogResult = true;
        }

        private void DuplicateButton_Click(object sender, RoutedEventArgs e)
        {
            DuplicateOption = DuplicateOption.Duplicate;
            this.DialogResult = true;
        }

        /// <summary>
        /// Re-assigns the default explicitly, and is the only button that makes ShowDialog return
        /// false.
        /// </summary>
        private void SkipButton_Click(object sender, RoutedEventArgs e)
        {
            DuplicateOption = DuplicateOption.Skip;
            this.DialogResult = false;
        }
    }
}
