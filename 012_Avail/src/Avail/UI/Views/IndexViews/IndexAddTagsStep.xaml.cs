/*
 * Code-behind for a tag-entry step. Typing in the tag box filters the existing-tags list by
 * parameter key or value, ignoring case. The list is collapsed when the box is empty or nothing
 * matches.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Avail.UI.ViewModels;
using System.Windows.Controls.Primitives;
namespace Avail.UI.Views.IndexViews
{
    /// <summary>
    /// Interaction logic for IndexAddTagsStep.xaml
    /// </summary>
    public partial class IndexAddTagsStep : UserControl
    {
        public IndexAddTagsStep()
        {
        }

        public IndexAddTagsStep(IndexContentViewModel vm)
        {
            InitializeComponent();
            DataContext = vm;
        }

        /// <summary>
        /// A blank box passes every item. Otherwise an item passes when its key or value contains
        /// the typed text, so "env" matches the value "Environment".
        /// </summary>
        bool ListFilter(object item)
        {
            if (string.IsNullOrWhiteSpace(tagAddText.Text))
            {
                ExistingTagsListView.Visibility = System.Windows.Visibility.Hidden;

                return true;
            }
            else
            {
                ExistingTagsListView.Visibility = System.Windows.Visibility.Visible;

                return (item as ParameterViewModel).Parameter.Value.IndexOf(tagAddText.Text, StringComparison.OrdinalIgnoreCase) >= 0 || (item as ParameterViewModel).Parameter.Key.IndexOf(tagAddText.Text, StringComparison.OrdinalIgnoreCase) >= 0;
            }
        }

        private void tagAddText_TextChanged(object sender, TextChangedEventArgs e)
        {
            var cv = (CollectionView)CollectionViewSource.GetDefaultView(ExistingTagsListView.ItemsSource);

            // DeferRefresh holds back the view's refresh until the using block ends.
            using (cv != null ? cv.DeferRefresh() : null)
            {
                cv.Filter = ListFilter;
            }
            // Runs after the refresh, so Count counts only matching items. This replaces the
            // visibility ListFilter set, collapsing the list instead of hiding it.
            if (cv.Count < 1 || tagAddText.Text == string.Empty)
            {
                ExistingTagsListView.Visibility = Visibility.Collapsed;
            }
            else
            {
                ExistingTagsListView.Visibility = Visibility.Visible;
            }
        }

    }
}
