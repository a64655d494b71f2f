/*
 * Code-behind for the search results list that passes selection changes, scroll-to-end and icon
 * slider moves on to the static commands in SearchResultsCommands, calling each through
 * TryExecute.
 */
using Avail.UI.Commands;
using Avail.UI.Interfaces;
using System.Windows;
using System.Windows.Controls;

namespace Avail.UI.Views
{
    /// <summary>
    /// Interaction logic for SearchResultsView.xaml
    /// </summary>
    public partial class SearchResultsView : UserControl, IView
    {
        public SearchResultsView()
        {
            InitializeComponent();
        }

        private void ContentListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The sender is cast straight to ListBox, so this handler only works when attached to
            // a ListBox.
            var selectedItems = ((ListBox)sender).SelectedItems;
            // A non-empty selection passes the selected items along; an empty one, such as after
            // clearing the selection, runs the deselection command instead.
            if (selectedItems.Count > 0)
            {
                SearchResultsCommands.ContentSelectionChangedCommand.TryExecute(selectedItems);
            }
            else
            {
                SearchResultsCommands.ContentDeselectionChangedCommand.TryExecute();
            }
        }

        /// <summary>
        /// The next page is asked for when the list is scrolled to its end.
        /// </summary>
        private void ContentListBox_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // With offset 400, viewport 600 and extent 1000, 400 + 600 >= 1000 fires;
            // VerticalChange > 0 restricts this to downward scrolls.
            if (e.VerticalChange > 0 && e.VerticalOffset + e.ViewportHeight >= e.ExtentHeight)
            {
                SearchResultsCommands.ScrollCommand.TryExecute();
            }
        }

        private void IconSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Only the new slider value is forwarded; the old value is dropped.
            SearchResultsCommands.IconSliderChangedCommand.TryExecute(e.NewValue);
        }
    }
}
