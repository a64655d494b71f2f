/*
 * A ListView of channel view models that turns selection changes into command calls. Adding items
 * runs SelectCommand with the whole SelectedItems collection, and emptying the selection runs
 * DeselectCommand with the removed items. When the DataContext is a ChannelGroupViewModel and
 * Control is not the held modifier, a new selection first sets IsSelected to false on every other
 * selected channel in ChannelsResult, so that a plain click keeps only the clicked channels. Item
 * containers are CommandListViewItem instances.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Avail.UI.ViewModels;

namespace Avail.UI.Controls
{    
    public class ChannelsCommandListView : ListView
    {
        /// <summary>
        /// OnSelectionChanged scans ChannelsResult to clear stale selections, and it calls
        /// SelectCommand and DeselectCommand as the selection grows or empties.
        /// </summary>
        public static readonly DependencyProperty ChannelsResultProperty =
            DependencyProperty.Register("ChannelsResult", typeof(ICollection<ChannelViewModel>), typeof(ChannelsCommandListView));

        public static readonly DependencyProperty SelectCommandProperty =
            DependencyProperty.Register("SelectCommand", typeof(ICommand), typeof(ChannelsCommandListView));

        public static readonly DependencyProperty DeselectCommandProperty =
            DependencyProperty.Register("DeselectCommand", typeof(ICommand), typeof(ChannelsCommandListView));

        #region Properties

        public ICollection<ChannelViewModel> ChannelsResult
        {
            get { return (ICollection<ChannelViewModel>)GetValue(ChannelsResultProperty); }
            set
            {
                SetValue(ChannelsResultProperty, value);
            }
        }

        // ReSharper disable once PropertyCanBeMadeInitOnly.Global
        public ICommand SelectCommand
        {
            get { return (ICommand)GetValue(SelectCommandProperty); }
            set
            {
                SetValue(SelectCommandProperty, value);
            }
        }

        // ReSharper disable once PropertyCanBeMadeInitOnly.Global
        public ICommand DeselectCommand
        {
            get { return (ICommand)GetValue(DeselectCommandProperty); }
            set
            {
                SetValue(DeselectCommandProperty, value);
            }
        }
        #endregion

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            // An empty list ends here, so no command runs.
            if (Items.Count == 0)
                return;
            // Cast throws if an added item is not a ChannelViewModel. The query is lazy and is
            // enumerated again by each Any call below.
            IEnumerable<ChannelViewModel> addedChannels = e.AddedItems.Cast<ChannelViewModel>();
            // Channels are matched by Id. Example: A and B are selected and C is clicked without
            // Control, so A and B get IsSelected false and C stays. With Control held, nothing is
            // cleared and the selection grows.
            if (Keyboard.Modifiers != ModifierKeys.Control && DataContext is ChannelGroupViewModel && addedChannels.Any())
            {
                foreach (ChannelViewModel channelViewModel in ChannelsResult.Where(x => x.IsSelected && !addedChannels.Any(y => y.Id == x.Id)))
                {
                    channelViewModel.IsSelected = false;
                }
                // The event is only marked handled here; the command calls below still run in
                // either case.
                e.Handled = true;
            }
            // Example: with two items selected, deselecting one leaves AddedItems empty and
            // SelectedItems holding one item, so SelectCommand runs with the remaining item
            // instead of DeselectCommand.
            if (e.AddedItems.Count > 0)
            {
                SelectCommand.TryExecute(SelectedItems);
            }
            else
            {
                if (SelectedItems.Count == 0)
                    DeselectCommand.TryExecute(e.RemovedItems);
                else
                    SelectCommand.TryExecute(SelectedItems);
            }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            // Every generated container is a CommandListViewItem, which keeps item containers of
            // one type.
            return new CommandListViewItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            // An item that is already a CommandListViewItem is used as its own container; any
            // other item is wrapped by GetContainerForItemOverride.
            if (item is CommandListViewItem)
                return true;
            return false;
        }
    }
}
