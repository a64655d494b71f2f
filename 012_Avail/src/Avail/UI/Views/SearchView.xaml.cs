/*
 * Code-behind for the search box that turns typing, clicks and key presses into SearchItem objects
 * and static command calls. It also moves keyboard focus between the text box and the suggestion
 * ListViews nested in SuggestionsListView. Arrow keys at the edge of one list jump to the
 * neighbouring list in the order FindVisualChildren returns them. Exceptions in list key handling
 * and the search button are logged rather than rethrown.
 */
using Avail.UI.Commands;
using Avail.UI.Extensions;
using Avail.UI.Interfaces;
using Avail.UI.ViewModels;
using Common.Logging;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Avail.UI.Views
{
    /// <summary>
    /// Interaction logic for SearchView.xaml
    /// </summary>
    public partial class SearchView : UserControl, IView
    {
        /// <summary>
        /// Shared logger for the exceptions caught in the key and button handlers.
        /// </summary>
        private static readonly ILog LOG = LogManager.GetLogger("Avail.UI");

        public SearchView()
        {
            InitializeComponent();
        }

        private void SearchTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            SearchCommands.LaunchSearchBoxCommand.TryExecute();
        }

        private void ClearTextButton_Click(object sender, RoutedEventArgs e)
        {
            // Focus goes back to the text box after clearing, so typing can continue at once.
            SearchCommands.ClearSearchCommand.TryExecute();
            this.SearchTextBox.Focus();
        }

        #region DataGridCell

        private void ListViewItem_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Only a ListViewItem whose DataContext is a SearchItem runs a search; any other click
            // does nothing.
            if(sender is ListViewItem dataGridCell)
            {
                if(dataGridCell.DataContext is SearchItem searchItem)
                {
                    searchItem.SearchCommand.TryExecute(searchItem);
                }
            }

            // The click is marked handled even when no command ran, so it goes no further.
            e.Handled = true;
        }

        private void SearchTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if(sender is TextBox textBox)
            {
                // Keys are acted on only when the text box's DataContext is a SearchViewModel.
                if(textBox.DataContext is SearchViewModel vm)
                {
                    // Enter searches the typed text as a Textbox item; Shift+Enter falls through
                    // and does nothing here.
                    if (e.Key == Key.Return && (e.KeyboardDevice.Modifiers & ModifierKeys.Shift) == 0 && textBox.IsKeyboardFocused)
                    {
                        var item = new SearchItem
                        {
                            Text = SearchTextBox.Text,
                            ItemType = SearchItemType.Textbox
                        };
                        SearchCommands.SearchCommand.TryExecute(item);
                    }
                    else if(e.Key == Key.Down)
                    {
                        // Down moves focus into the dynamic list first and falls back to the
                        // static list; each must be visible and non-empty.
                        if(DynamicBoxItemsListView.Items.Count > 0 && DynamicBoxItemsListView.IsVisible)
                        {
                            Keyboard.Focus(this.DynamicBoxItemsListView);
                        }
                        else if(StaticSearchBoxItemsListView.Items.Count > 0 && StaticSearchBoxItemsListView.IsVisible)
                        {
                            Keyboard.Focus(this.StaticSearchBoxItemsListView);
                        }
                    }
                }
            }
        }

        private void ListView_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if(sender is ListView listView)
                {
                    // The order of this sequence decides which list counts as next or previous.
                    var items = this.SuggestionsListView.FindVisualChildren<ListView>();

                    var idx = items.IndexOf(listView);
                    // Down on the last item, e.g. SelectedIndex 2 of 3 items (2 + 1 == 3), jumps
                    // to the first item of the next list. The key is read through
                    // Keyboard.IsKeyDown rather than e.Key.
                    if (Keyboard.IsKeyDown(Key.Down) && listView.SelectedIndex + 1 == listView.Items.Count)
                    {
                        if (idx + 1 < items.Count())
                        {
                            var nextList = items.ElementAt(idx + 1);

                            if (nextList.Items?.Count > 0)
                            {
                                var container = nextList.ItemContainerGenerator.ContainerFromIndex(0) as ListViewItem;

                                container.Focus();
                                container.IsSelected = true;

                                // Marking the event handled keeps the ListView from applying its
                                // own arrow handling after the jump.
                                e.Handled = true;
                            }
                        }
                    }
                    else if (Keyboard.IsKeyDown(Key.Up) && listView.SelectedIndex == 0)
                    {
                        // Up on the first item jumps to the last item of the previous list, e.g.
                        // index 3 when it holds 4 items.
                        if (idx > 0)
                        {
                            var prevList = items.ElementAt(idx - 1);

                            if (prevList.Items?.Count > 0)
                            {
                                var container = prevList.ItemContainerGenerator.ContainerFromIndex(prevList.Items.Count - 1) as ListViewItem;

                                container.Focus();
                                container.IsSelected = true;

                                e.Handled = true;
                            }
                        }
                    } else if (Keyboard.IsKeyDown(Key.Return))
                    {
                        // Enter runs the selected item's own SearchCommand with the item as its
                        // argument.
                        if(listView.SelectedItem is SearchItem item)
                        {
                            item.SearchCommand.TryExecute(item);
                            e.Handled = true;
                        }
                    } else if (Keyboard.IsKeyDown(Key.Escape))
                    {
                        // Escape returns focus to the text box without changing the selection.
                        Keyboard.Focus(this.SearchTextBox);
                        e.Handled = true;
                    }
                }
            } catch (Exception ex)
            {
                // Any failure during navigation is logged and swallowed, so the key press is not
                // reported further.
                LOG.Error(ex);
            }
        }

        private void BottomSearchButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Builds the same Textbox item as pressing Enter in the text box.
                var item = new SearchItem
                {
                    Text = SearchTextBox.Text,
                    ItemType = SearchItemType.Textbox
                };
                SearchCommands.SearchCommand.TryExecute(item);
            }
            catch (Exception ex) { LOG.Error(ex); }
        }

        private void ListViewItem_MouseLeftButtonUp_1(object sender, MouseButtonEventArgs e)
        {
            if(sender is ListViewItem lvi)
            {
                if(lvi.DataContext is SearchScopeFilterItemOption option)
                {
                    // A scope filter click passes the option's Option value, not the wrapper, to
                    // its SelectCommand.
                    option.SelectCommand.TryExecute(option.Option);
                }
            }
            e.Handled = true;
        }

        #endregion DataGridCell
    }
}
