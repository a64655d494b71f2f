/*
 * A dialog for editing a list of keyword parameters, shown as tags, with a second list of existing
 * tags offered as suggestions. Typing text and pressing Return or Tab, clicking OK while text is
 * present, or picking a suggestion adds a parameter to the tag collection, the added list and the
 * full list. The delete button removes a tag from all three lists and records it as deleted if it
 * was in the starting list. Parameters, AllParameters and DeletedParameters expose the outcome
 * once the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Avail.UI.Controls;
using Avail.UI.ViewModels;

namespace Avail.UI.Views
{
    /// <summary>
    /// Interaction logic for AddRemoveTagWindow.xaml
    /// </summary>
    public partial class AddRemoveTagWindow : DialogBase
    {
        /// <summary>
        /// Suggestion source; the suggestion list binds to this list directly, so its default
        /// collection view is the one that gets filtered.
        /// </summary>
        private List<ParameterViewModel> mExistingTags;
        /// <summary>
        /// Holds only parameters added during this dialog, not the starting ones.
        /// </summary>
        private List<ParameterViewModel> mParameters;
        private List<ParameterViewModel> mAllParameters;
        private List<ParameterViewModel> mDeletedParameters;
        /// <summary>
        /// Snapshot of the starting tags, used only to decide whether a removed tag counts as
        /// deleted; tags added in the dialog are never in it.
        /// </summary>
        private List<ParameterViewModel> mExistingParameters;
        private ObservableCollection<object> mTags;

        public List<ParameterViewModel> TagList => mExistingTags;
        public ObservableCollection<object> Tags => mTags;
        public List<ParameterViewModel> DeletedParameters => mDeletedParameters;
        public List<ParameterViewModel> AllParameters => mAllParameters;
        public List<ParameterViewModel> Parameters => mParameters;

        public AddRemoveTagWindow()
            : this(new List<ParameterViewModel>(), new List<ParameterViewModel>()) {
        }
        public AddRemoveTagWindow(List<ParameterViewModel> param, List<ParameterViewModel> eParams) {
            InitializeComponent();
            Initialize(param, eParams);

        }

        /// <summary>
        /// eParams is enumerated without a check and must not be null; a null param just starts the
        /// dialog with no tags.
        /// </summary>
        private void Initialize(List<ParameterViewModel> param, List<ParameterViewModel> eParams) {
            mParameters = new List<ParameterViewModel>();
            mAllParameters = new List<ParameterViewModel>();
            mDeletedParameters = new List<ParameterViewModel>();
            mExistingParameters = new List<ParameterViewModel>();
            mTags = new ObservableCollection<object>();
            mExistingTags = new List<ParameterViewModel>();


            foreach (var eParam in eParams) {
                mExistingTags.Add(eParam);
            }

            if (param != null) {
                foreach (var item in param) {
                    mAllParameters.Add(item);
                    mExistingParameters.Add(item);
                }
            }
            // Replaces the collection created above with a copy of mAllParameters; from here every
            // add and remove updates both, keeping them in step.
            mTags = new ObservableCollection<object>(mAllParameters);
            ListView.ItemsSource = Tags;
            ExistingTagsListView.ItemsSource = TagList;
        }

        private void DeleteTag_Click(object sender, RoutedEventArgs e) {
            e.Handled = true;
            var param = (sender as Button).DataContext as ParameterViewModel;

            if (param != null) {
                // Comparison is by reference, so only the starting instances themselves are
                // recorded as deleted.
                foreach (var item in mExistingParameters) {
                    if (param == item)
                        mDeletedParameters.Add(param);
                }
                // Each Remove drops only the first matching instance, so a tag added twice leaves
                // one copy behind.
                mParameters.Remove(param);
                mTags.Remove(param);
                mAllParameters.Remove(param);
            }
        }

        private void OkButton_Click(object sender, RoutedEventArgs e) {
            // Text not yet committed with Return is added before closing, untrimmed: "  foo " is
            // stored as typed here, but as "foo" by the key handler.
            if (!string.IsNullOrWhiteSpace(tagAddText.Text)) {
                string tagContent = tagAddText.Text;
                ParameterViewModel param = new ParameterViewModel() {Key = "Keyword", Value = tagContent};
                param.SetParameterValue(tagContent);
                mTags.Add(param);
                mParameters.Add(param);
                mAllParameters.Add(param);
            }
            DialogResult = true;
            this.Close();
        }
        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e) {
            // Only Return and Tab commit; whitespace-only text is cleared and adds nothing.
            if (e.Key != Key.Return && e.Key != Key.Tab)
                return;

            var box = sender as TextBox;
            if (box == null)
                return;

            if (string.IsNullOrWhiteSpace(box.Text)) {
                box.Text = string.Empty;
                return;
            }

            ParameterViewModel param = new ParameterViewModel() {Key = "Keyword", Value = box.Text.Trim()};
            param.SetParameterValue(box.Text.Trim());
            mTags.Add(param);
            mParameters.Add(param);
            mAllParameters.Add(param);
            box.Text = string.Empty;
        }
        private void FocusTextBoxOnLoad(object sender, RoutedEventArgs e) {
            var box = sender as TextBox;
            if (box == null)
                return;
            box.Focus();
        }

        /// <summary>
        /// Besides filtering, this toggles the suggestion list's visibility; with empty text every
        /// item passes. A match is a case-insensitive substring of Value or Key, so "ab" matches
        /// "Tab".
        /// </summary>
        private bool ListFilter(object item) {

            if (String.IsNullOrWhiteSpace(tagAddText.Text)) {
                ExistingTagsListView.Visibility = Visibility.Collapsed;
                return true;
            }
            ExistingTagsListView.Visibility = Visibility.Visible;

            return (item as ParameterViewModel).Parameter.Value.IndexOf(tagAddText.Text, StringComparison.OrdinalIgnoreCase) >= 0
                || (item as ParameterViewModel).Parameter.Key.IndexOf(tagAddText.Text, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        private void TextBox_TextChanged(object sender, EventArgs e) {
            var view = CollectionViewSource.GetDefaultView(ExistingTagsListView.ItemsSource) as CollectionView;
            // Deferring makes the view refresh once, when the using block ends, after the new
            // filter is set.
            using (view != null ? view.DeferRefresh() : null) {
                view.Filter = ListFilter;
            }
            // Hides suggestions when nothing matches or the box is empty.
            ExistingTagsListView.Visibility = view.Count < 1 || tagAddText.Text == string.Empty ? Visibility.Collapsed : Visibility.Visible;
        }

        private void ExistingTagsListView_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            var param = ExistingTagsListView.SelectedItem as ParameterViewModel;
            if (param != null) {
                if (param != null) {
                    mTags.Add(param);
                    mParameters.Add(param);
                    mAllParameters.Add(param);
                    // Clearing the text raises TextChanged, which re-filters with an empty box so
                    // every suggestion passes again.
                    tagAddText.Text = String.Empty;
                    ExistingTagsListView.Visibility = Visibility.Collapsed;
                }
            }
        }
    }
}
