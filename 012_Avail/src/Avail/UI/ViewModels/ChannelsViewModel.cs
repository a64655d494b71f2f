/*
 * Extends the channel tab list with the state of the channel browser screen: which list filter is
 * active (all, pinned or recent), the column width, loading and indexing flags, and a downloads
 * view model. SetListSort keeps the three sort flags mutually exclusive. ClearChannels empties the
 * list and disposes the current selection. The class also overrides CreateHeader to supply its own
 * tab header view.
 */
using AVAIL.Infrastructure;
using AVAIL.Infrastructure.Interfaces;
using Avail.Stream.NTFS;
using Avail.UI.Helpers;
using Avail.UI.Interfaces;
using Avail.UI.ViewModels;
using Avail.UI.Views;
using Hydrogen.Net.Core;
using System;
using System.Collections.Generic;
using System.Windows;

namespace Avail.UI.ViewModels
{
    public class ChannelsViewModel : ChannelSetViewModel
    {
        #region Fields
        private bool _isBusyLoadingPageOfContent;
        private bool _sortByPinned;
        private bool _sortByRecent;
        private bool _sortByAll;

        /// <summary>
        /// Starts at 264 until something sets ChannelColumnWidth.
        /// </summary>
        private double _channelColumnWidth = 264d;
        private bool _isIndexing;
        #endregion


        public DownloadsViewModel Downloads { get; private set; }

        public bool CreateChannel { get { return true; } }

        private int _selectedIndex;
        public int SelectedIndex
        {
            get
            {
                return _selectedIndex;
            }
            set
            {
                Set(ref _selectedIndex, value);
            }
        }

        public double ChannelColumnWidth
        {
            get => _channelColumnWidth;
            set
            {
                Set(ref _channelColumnWidth, value);
            }
        }

        public bool IsDownloading
        {
            get
            {
                // Reads straight through to Downloads; this class raises no change for
                // IsDownloading when it changes.
                return Downloads.IsDownloading;
            }
        }

        public List<Guid> RecentChannels { get; set; }

        public List<Guid> PinnedChannels { get; set; }

        public bool SortByPinned
        {
            get => _sortByPinned;
            set
            {
                Set(ref _sortByPinned, value);

            }
        }

        public bool SortByRecent
        {
            get => _sortByRecent;
            set
            {
                Set(ref _sortByRecent, value);

            }
        }

        public bool SortByAll
        {
            get => _sortByAll;
            set
            {
                Set(ref _sortByAll, value);

            }
        }
        private bool _showJumpToTop;
        public bool ShowJumpToTop
        {
            get { return _showJumpToTop; }
            set
            {
                Set(ref _showJumpToTop, value);
            }
        }

        private bool _cancelAddContent;
        public bool IsIndexing
        {
            get => _isIndexing;
            set
            {
                Set(ref _isIndexing, value);
            }
        }

        public ChannelsViewModel()
        {
            Downloads = new DownloadsViewModel();
        }

        #region Helper Methods
        public void SetListSort(ListSort sort)
        {
            // Each branch sets all three flags, so exactly one of them is true afterwards. For
            // example, Recent leaves only SortByRecent set.
            switch (sort)
            {
                case ListSort.All:
                    SortByAll = true;
                    SortByPinned = false;
                    SortByRecent = false;
                    break;
                case ListSort.Pinned:
                    SortByAll = false;
                    SortByPinned = true;
                    SortByRecent = false;
                    break;
                case ListSort.Recent:
                    SortByAll = false;
                    SortByPinned = false;
                    SortByRecent = true;
                    break;
                default:
                    // Any value not listed above falls back to All.
                    SortByAll = true;
                    SortByPinned = false;
                    SortByRecent = false;
                    break;
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Reads CurrentChannel.Filters with no null check, so it is only usable once a current
        /// channel is set.
        /// </summary>
        public bool IsFilterSelected => CurrentChannel.Filters.IsItemSelected;

        public bool IsBusyLoadingPageOfContent
        {
            get => _isBusyLoadingPageOfContent;
            set => Set(ref _isBusyLoadingPageOfContent, value);
        }

        public bool CancelAddContent
        {
            get { return _cancelAddContent; }
            set
            {
                Set(ref _cancelAddContent, value);
            }
        }
        #endregion

        public void DisposeCurrentChannel()
        {
            // Only clears the channel's contents and does not dispose it, unlike the method of the
            // same name on the selected-channel view model.
            CurrentChannel?.Clear();
        }

        public void RemoveChannel(ChannelViewModel channel)
        {
            // Raises Channels by name after the removal, alongside the collection's own change.
            Channels.Remove(channel);
            NotifyPropertyChanged("Channels");
        }

        public void ClearChannels()
        {
            Channels.Clear();
            // Both selections are disposed before being set to null, since the references are lost
            // afterwards. The change is then raised by name for the list and the selected item.
            CurrentSelectedChannel?.Dispose();
            CurrentSelectedItem?.Dispose();
            CurrentSelectedChannel = null;
            CurrentSelectedItem = null;

            NotifyPropertyChanged("Channels");
            NotifyPropertyChanged("CurrentSelectedItem");
        }

        protected override FrameworkElement CreateHeader()
        {
            return new ChannelsTabItemHeaderView();
        }
    }
}
