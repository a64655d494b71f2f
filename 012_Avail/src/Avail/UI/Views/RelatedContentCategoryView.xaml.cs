/*
 * Dialog for editing related-content categories on an AddRelatedContentCategoryViewModel.
 * ScrollToItem stores text in _entryBox and installs AddListFilter on the channelsList collection
 * view, so only matching categories stay listed. The OK button closes with a true result, after a
 * WarningDialog confirmation when categories that were not new have been deleted.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Avail.UI.Controls;
using Avail.UI.ViewModels;

namespace Avail.UI.Views
{
    public partial class RelatedContentCategoryView :  DialogBase
    {
        /// <summary>
        /// Filter text shared by ScrollToItem, which sets it, and AddListFilter, which reads it.
        /// </summary>
        private string _entryBox;

        public RelatedContentCategoryView()
        {
            InitializeComponent();
        }

        public RelatedContentCategoryView(AddRelatedContentCategoryViewModel vm)
        {
            InitializeComponent();
            this.DataContext = vm;

            // Keeps this dialog above other windows while still giving it a taskbar button.
            Topmost = true;
            ShowInTaskbar = true;

        }

        /// <summary>
        /// Empty or whitespace text passes every item; otherwise the Name must contain the text,
        /// ignoring case, so "new" matches "News".
        /// </summary>
        private bool AddListFilter(object item)
        {
            if (string.IsNullOrWhiteSpace(_entryBox))
            {
                return true;
            }

            return (item as RelatedContentCategoryViewModel).Name.IndexOf(_entryBox, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>
        /// Only asks the view model to raise its change notifications; the list filter is left
        /// untouched.
        /// </summary>
        private void OnAddTextBoxChange(object sender, TextChangedEventArgs e)
        {
            if (this.DataContext is AddRelatedContentCategoryViewModel vm)
            {
                vm.NotifyChanges();
            }
        }

        /// <summary>
        /// The TextBox to clear comes from the button's Tag; clearing it raises that box's
        /// TextChanged event.
        /// </summary>
        private void xButton_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button button && button.Tag is TextBox textBox)
            {
                textBox.Text = string.Empty;
            }
        }

        /// <summary>
        /// Rather than scrolling, narrows the list: Refresh re-runs AddListFilter on every item
        /// with the new text.
        /// </summary>
        public void ScrollToItem(string name)
        {
            _entryBox = name;

            var collectionViewSource = (this.FindResource("channelsList") as CollectionViewSource);
            var collectionView = collectionViewSource.View as CollectionView;
            collectionView.Filter = AddListFilter;
            collectionView.Refresh();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            bool shouldContinue = true;

            if (this.DataContext is AddRelatedContentCategoryViewModel vm)
            {
                //if we have deleted an existing category we need to warn the user of consequences
                if (vm.DeletedCategories.Any(x => !x.IsNew))
                {
                    // GetValueOrDefault turns a warning dialog closed without a choice into false,
                    // so this window then stays open.
                    shouldContinue = new WarningDialog(new ErrorDialogViewModel("Deleting Categories will permanently remove any Related Content under that Category for all Content in your plan." +
                        "\n\nAre you sure you want to continue?", "Warning")) { Owner = this, WindowStartupLocation = WindowStartupLocation.CenterOwner }.ShowDialog().GetValueOrDefault();
                }
            }

            if (shouldContinue)
            {
                this.DialogResult = true;
                this.Close();
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
    }
}
