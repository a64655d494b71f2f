/*
 * A one-checkbox alert dialog whose Checked and Unchecked events both funnel into Handler, which
 * copies the box's state into BulkLoadingTypesAlert for the caller to read after the dialog
 * closes. The OK button closes the dialog with DialogResult true.
 */
using AVAIL.UI.Core.Controls;
using System.Windows;
using System.Windows.Controls;

namespace Avail.RevitPlugin.UI.Views
{
    /// <summary>
    /// Interaction logic for BulkLoadAlertView.xaml
    /// </summary>
    public partial class BulkLoadAlertView : DialogBase
    {
        private bool _bulkLoadingTypesAlert = false;
        public BulkLoadAlertView()
        {
            InitializeComponent();
            Topmost = true;
        }

        /// <summary>
        /// Closes the dialog window
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            Handler(sender as CheckBox);
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            Handler(sender as CheckBox);
        }

        /// <summary>
        /// Both events pass the sender through here, so the property always mirrors the checkbox's
        /// latest IsChecked value.
        /// </summary>
        private void Handler(CheckBox cb)
        {
            var result = cb.IsChecked.Value;
            BulkLoadingTypesAlert = result;
        }

        /// <summary>
        /// This is a plain property with no Set call, so it raises no change notification and only
        /// holds the last value.
        /// </summary>
        public bool BulkLoadingTypesAlert
        {
            get => _bulkLoadingTypesAlert;
            set => _bulkLoadingTypesAlert = value;
        }
    }
}
