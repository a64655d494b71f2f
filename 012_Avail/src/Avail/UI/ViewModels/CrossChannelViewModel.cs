using AVAIL.Infrastructure;
using AVAIL.Infrastructure.Collections;
using AVAIL.Infrastructure.Interfaces;
using Avail.UI.Commands;
using Avail.UI.Helpers;
using Avail.UI.Models;
using Avail.UI.UserSettings;
using Hydrogen.Net.Core.Models;
using Hydrogen.Net.Core.Models.Channels;
using Hydrogen.Net.Services;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;

namespace Avail.UI.ViewModels
{
    /// <summary>
    /// Class for cross channel view
    /// </summary>
    public class CrossChannelViewModel : ViewModelBase
    {
        #region fields
        private double _iconRatio = 1.0;
        private ViewMode _viewMode = ViewMode.LargeIcon;
        private bool _showHiddenChannels;
        private ChannelGroupViewModel _selectedChannelGroup;
        private SortOption _selectedSortOption;
        private SortDirection _selectedSortDirection;
        private ObservableCollection<SortDirection> _sortDirections;
        private bool _waitForSetFromUserSettings = false;

        #endregion

        #region properties

        /// <summary>
        /// Gets or sets selected channel view model
        /// </summary>
        public ChannelViewModel SelectedChannel { get; set; }

        /// <summary>
        /// Gets channel view models observable collection
        /// </summary>
        public RangeObservableCollection<ChannelViewModel> Channels { get; }

        /// <summary>
        /// Gets or sets channel groups
        /// </summary>
        public RangeObservableCollection<ChannelGroupViewModel> ChannelGroups { get; set; } = new RangeObservableCollection<ChannelGroupViewModel>();

        /// <summary>
        /// Gets or sets available channel group collection
        /// </summary>
        public List<ChannelGroupViewModel> AvailableChannelGroups { get; set; } = new List<ChannelGroupViewModel>();

        /// <summary>
        /// Gets channel groups command
        /// </summary>
        public ICommand ChannelGroupSelectionCommand
        {
            // A new command instance is built on every read, so bindings that read this property
            // more than once get distinct command objects.
            get { return new RelayCommand<IList>(OnChannelGroupSelectionChange); }
        }

        /// <summary>
        /// Gets channel group deselect command
        /// </summary>
        public ICommand ChannelGroupDeselectionCommand
        {
            get { return new RelayCommand<IList>(OnChannelGroupDeselectionChange); }
        }

        /// <summary>
        /// Gets or sets observable collection
        /// </summary>
        public ListCollectionView ChannelsCollectionView { get; set; }

        /// <summary>
        /// Gets or sets icon ratio (thumbnail ratio)
        /// </summary>
        public double IconRatio
        {
            get => _iconRatio;
            set => Set(ref _iconRatio, value, "IconRatio");
        }

        /// <summary>
        /// Gets or sets view mode
        /// </summary>
        public ViewMode ViewMode
        {
            get => _viewMode;
            set => Set(ref _viewMode, value, "ViewMode");
        }

        /// <summary>
        /// Gets or sets whether to show hidden channels
        /// </summary>
        public bool ShowHiddenChannels
        {
            get => _showHiddenChannels;
            set => Set(ref _showHiddenChannels, value, "ShowHiddenChannels");
        }

        /// <summary>
        /// Gets create channel visibility
        /// </summary>
        public System.Windows.Visibility CreateChannelVisibility
        {
            get
            {
                return ApplicationContext.LocalCredentials.GetObject<bool>("Channel.SeeCreate") ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Gets whether current user can create channel groups
        /// </summary>
        public bool CanCreateChannelGroups
        {
            get
            {
                return ApplicationContext.LocalCredentials.GetObject<bool>("ChannelGroup.Create");
            }
        }

        /// <summary>
        /// Gets whether current user can delete channel groups
        /// </summary>
        public bool CanDeleteChannelGroups
        {
            get
            {
                return ApplicationContext.LocalCredentials.GetObject<bool>("ChannelGroup.Delete");
            }
        }

        /// <summary>
        /// Gets whether current user can edit channel groups
        /// </summary>
        public bool CanEditChannelGroups
        {
            get
            {
                return ApplicationContext.LocalCredentials.GetObject<bool>("ChannelGroup.Edit");
            }
        }

        /// <summary>
        /// Gets create channel group visibility
        /// </summary>
        public System.Windows.Visibility CreateChannelGroupVisibility
        {
            get
            {
                return ApplicationContext.LocalCredentials.GetObject<bool>("ChannelGroup.SeeCreate") ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Gets delete channel group visibility
        /// </summary>
        public System.Windows.Visibility DeleteChannelGroupVisibility
        {
            get
            {
                return ApplicationContext.LocalCredentials.GetObject<bool>("ChannelGroup.SeeDelete") ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Gets edit channel group visibility
        /// </summary>
        public System.Windows.Visibility EditChannelGroupVisibility
        {
            get
            {
                return ApplicationContext.LocalCredentials.GetObject<bool>("ChannelGroup.SeeEdit") ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Gets or sets sort options
        /// </summary>
        public ObservableCollection<SortOption> SortOptions { get; set; }

        /// <summary>
        /// Gets or sets selected sort option
        /// </summary>
        public SortOption SelectedSortOption
        {
            get { return _selectedSortOption; }
            set
            {
                // The direction list is rebuilt from the new option, and the first direction is
                // chosen unless user settings are being applied, in which case SetDefaultSorting
                // picks the saved direction right after.
                Set(ref _selectedSortOption, value, "SelectedSortOption");
                if (_selectedSortOption != null)
                {
                    SortDirections = new ObservableCollection<SortDirection>(_selectedSortOption.DirectionOptions);

                    if (!_waitForSetFromUserSettings)
                    {
                        SelectedSortDirection = SortDirections.FirstOrDefault();
                    }

                }
            }
        }

        /// <summary>
        /// Gets or sets sort directions
        /// </summary>
        public ObservableCollection<SortDirection> SortDirections
        {
            get { return _sortDirections; }
            set
            {
                Set(ref _sortDirections, value, "SortDirections");
            }
        }

        /// <summary>
        /// Gets or sets selected sort direction
        /// </summary>
        public SortDirection SelectedSortDirection
        {
            get { return _selectedSortDirection; }
            set
            {
                // Setting a non-null direction reapplies the sort and also saves it to user
                // settings, so every change made here is persisted.
                Set(ref _selectedSortDirection, value, "SelectedSortDirection");
                if (_selectedSortDirection != null)
                {
                    SetChannelListSort(_selectedSortDirection);
                }

            }
        }

        #endregion

        #region construction

        /// <summary>
        /// Initializes a new instance of the <see cref="CrossChannelViewModel"/> class.
        /// </summary>
        public CrossChannelViewModel()
        {
            Channels = new RangeObservableCollection<ChannelViewModel>();
            // SortOptions must exist before AddChannels runs, because SetDefaultSorting looks up
            // the saved option in it.
            SetSortDescriptions();
        }
        #endregion

        #region methods



        /// <summary>
        /// Method to set sort descriptions
        /// </summary>
        public void SetSortDescriptions()
        {
            // set sort options
            
            var sortOptionsList = new List<SortOption>()
            {
                Avail.UI.Helpers.SortOptions.NameSort,
                Avail.UI.Helpers.SortOptions.AuthorSort,
                Avail.UI.Helpers.SortOptions.DateCreatedSort
            };

            SortOptions = new ObservableCollection<SortOption>(sortOptionsList);

            // set current sort direction depending on selected sort option
            // automatically set to Ascending
            SortDirections = new ObservableCollection<SortDirection>(SortOptions.FirstOrDefault().DirectionOptions);
        }

        /// <summary>
        /// Method to show hidden channels
        /// </summary>
        /// <param name="show">give boolean string to show hidden channels</param>
        public void SetShowHiddenChannels(bool show)
        {
            // The backing field is written directly, so no single change event for
            // ShowHiddenChannels is raised; NotifyChanges is relied on to refresh bindings.
            _showHiddenChannels = show;

            NotifyChanges();
        }

        /// <summary>
        /// Method to add channel to view model
        /// </summary>
        /// <param name="channels">given channel models to add</param>
        public void AddChannels(IEnumerable<ChannelViewModel> channels)
        {
            Channels.AddRange(channels);
            // The default view is looked up again after each add; for the same collection WPF
            // returns the same view, so the filter and sort descriptions already set on it are
            // kept.
            ChannelsCollectionView = CollectionViewSource.GetDefaultView(Channels) as ListCollectionView;

            SetDefaultSorting();
        }

        /// <summary>
        /// Method to remove channel from channel collection
        /// </summary>
        /// <param name="channel">given channel to remove</param>
        public void RemoveChannel(ChannelViewModel channel)
        {
            Channels.Remove(channel);
        }

        /// <summary>
        /// Method to clear channels from the collection
        /// </summary>
        public void ClearChannels()
        {
            // The filter is removed before the items are cleared, so the view does not call
            // IsChannelInGroup against a group that is about to be cleared.
            if (ChannelsCollectionView != null)
            {
                // remove collection filter
                ChannelsCollectionView.Filter = null;
                ChannelsCollectionView.Refresh();
            }

            SelectedChannel = null;
            Channels.Clear();

            ChannelGroups.Clear();
            AvailableChannelGroups.Clear();

            NotifyPropertyChanged("Channels");
            NotifyPropertyChanged("ChannelGroups");
            NotifyPropertyChanged("AvailableChannelGroups");
        }

        /// <summary>
        /// Method to update channel edits
        /// </summary>
        /// <param name="channel">given modified channel</param>
        public async void UpdateChannel(IChannel channel)
        {
            // This is async void, so exceptions thrown by UpdateThumbnail are not returned to the
            // caller, and the caller cannot await completion.
            var channelVm = Channels.FirstOrDefault(x => x.Id == channel.Id);

            if (channelVm != null)
            {
                // update view model with new data from api
                channelVm.UpdateChannelEdits(channel);
                // The thumbnail is refreshed only after the edits are applied, so it is built from
                // the updated channel data.
                await channelVm.UpdateThumbnail();
            }
        }

        /// <summary>
        /// Method to update channel group
        /// </summary>
        /// <param name="group">given channel group to update</param>
        public void UpdateChannelGroup(ChannelGroup group)
        {
            // A group id can appear in both lists as separate view model instances, so each list
            // is updated on its own; an id missing from either list is skipped.
            var channelGroup = ChannelGroups.FirstOrDefault(x => x.Id == group.Id);
            var availableChannelGroup = AvailableChannelGroups.FirstOrDefault(x => x.Id == group.Id);
            channelGroup?.UpdateViewModel(group);
            availableChannelGroup?.UpdateViewModel(group);

        }

        /// <summary>
        /// Method to set a channel as favorite to be pinned to the top
        /// </summary>
        /// <param name="channnelId">given channel id to look for</param>
        /// <param name="favorite">give boolean to indicate if the channel should be favorite or not</param>
        public void SetFavorite(Guid channnelId, bool favorite = true)
        {
            var channelVm = Channels.FirstOrDefault(x => x.Id == channnelId);

            if (channelVm != null)
            {
                if (channelVm.IsFavorite != favorite)
                {
                    channelVm.IsFavorite = favorite;
                }
            }

            // Change notification is raised even when the id is not found or the value is
            // unchanged.
            NotifyChanges();
        }

        /// <summary>
        /// Method to set member user preferences from user settings
        /// </summary>
        /// <param name="mode">channel view mode</param>
        /// <param name="ratio">channel view icon ratio</param>
        /// <param name="favorites">member collection of favorite channels</param>
        public void SetUserSettings(ViewMode mode, double ratio, List<Guid> favorites, SortSettings sortSettings)
        {
            // The backing fields are written directly, so no per-property change events fire until
            // NotifyChanges. Favorites are only ever set to true here; ids with no loaded channel
            // are ignored. The sortSettings argument is not read.
            _viewMode = mode;
            _iconRatio = ratio;

            // Channels must already be loaded, because favorites are matched against the current
            // Channels list.
            foreach (var fav in favorites)
            {
                var channelVm = Channels.FirstOrDefault(x => x.Id == fav);

                if (channelVm != null)
                {
                    channelVm.IsFavorite = true;
                }
            }

            NotifyChanges();
        }

        /// <summary>
        /// Method to add collection of channel groups 
        /// not containing the 'Created By Me' channel group
        /// </summary>
        /// <param name="channelGroups">collection of channel groups</param>
        public void AddChannelGroups(IEnumerable<ChannelGroup> channelGroups)
        {
            // Both lists are rebuilt from scratch, so calling this again replaces groups instead
            // of adding duplicates.
            ChannelGroups.Clear();
            AvailableChannelGroups.Clear();

            // set available channel groups from channel groups that contain no channel with an empty id
            AvailableChannelGroups.AddRange(channelGroups.Where(x => !x.Channels.Any(y => y.Id == Guid.Empty)).Select(group => new ChannelGroupViewModel(group, true)));

            List<ChannelGroupViewModel> tempChannelGroups = new List<ChannelGroupViewModel>();

            // The "All" entry always comes first. Selecting it clears the filter, because its id
            // is Guid.Empty.
            tempChannelGroups.Add(ChannelGroupViewModel.All());

            // build hashset with download channel ids then 
            // go through new channels and modified channels to check if group should be added
            HashSet<Guid> ids = new HashSet<Guid>(Channels.Select(x => x.Id));

            foreach (var channel in Channels.Where(x => x.Channel.SourceChannelId != Guid.Empty))
            {
                ids.Add(channel.Channel.SourceChannelId);
            }

            // Groups that hold any channel with an empty id are left out, using the same rule as
            // AvailableChannelGroups.
            foreach (var group in channelGroups.Where(x => !x.Channels.Any(y => y.Id == Guid.Empty)))
            {
                ChannelGroupViewModel groupToAdd = new ChannelGroupViewModel(group, true);
                // add group if current user has access to at least one channel in it
                if (Channels.Any(x => groupToAdd.IsChannelInGroup(x)))
                {
                    tempChannelGroups.Add(groupToAdd);
                }
                
            }

            // Groups are added in one range call, after the list is fully built, so the bound UI
            // refreshes once.
            ChannelGroups.AddRange(tempChannelGroups);
        }

        private void OnChannelGroupSelectionChange(IList obj)
        {
            try
            {
                // Only the first selected item is used. An empty list, or an item that is not a
                // ChannelGroupViewModel, throws; the catch below logs it.
                _selectedChannelGroup = obj[0] as ChannelGroupViewModel;

                // The group is recorded before this check, so a group chosen before channels load
                // still takes effect on a later filter.
                if (ChannelsCollectionView == null)
                {
                    return;
                }

                if (_selectedChannelGroup.Id == Guid.Empty)
                {
                    ChannelsCollectionView.Filter = null;
                }
                else
                {
                    ChannelsCollectionView.Filter = IsChannelInGroup;
                }

                _selectedChannelGroup.OnSelect(_selectedChannelGroup);

                ChannelsCollectionView.Refresh();
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
        }

        private void OnChannelGroupDeselectionChange(IList obj)
        {
            try
            {
                if (ChannelsCollectionView == null)
                {
                    return;
                }

                var group = obj[0] as ChannelGroupViewModel;
                // The selection is cleared before the filter is set, so IsChannelInGroup returns
                // false for every channel and a non-All deselection hides all channels.
                _selectedChannelGroup = null;

                if (group.Id == Guid.Empty)
                {
                    ChannelsCollectionView.Filter = null;
                }
                else
                {
                    ChannelsCollectionView.Filter = IsChannelInGroup;
                }

                group.OnDeselect(group);

                ChannelsCollectionView.Refresh();
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
        }

        /// <summary>
        /// Method to return current selected channel view model's channel
        /// </summary>
        /// <returns>Current channel view model's channel</returns>
        /// Method created for the purpose of getting an instance channel from a composite channel
        public IChannel GetCurrentChannelLink()
        {
            // For a composite channel, its instance channel is returned when present; otherwise
            // the channel itself is returned, or null when nothing is selected.
            var compositeChannel = SelectedChannel?.Channel as CompositeChannel;

            if (compositeChannel != null && compositeChannel.InstanceChannel != null)
            {
                return compositeChannel.InstanceChannel;
            }

            return SelectedChannel?.Channel;
        }

        private bool IsChannelInGroup(object obj)
        {
            // Returns false when no group is selected, the item is not a ChannelViewModel, or the
            // check throws, so such items are hidden by the filter.
            bool result = false;

            try
            {
                if (_selectedChannelGroup != null)
                {
                    var channel = obj as ChannelViewModel;

                    if (channel != null)
                    {
                        result = _selectedChannelGroup.IsChannelInGroup(channel);
                    }
                }
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }

            return result;
        }

        private void SetDefaultSorting()
        {
            // DeferRefresh batches the option and direction changes into one refresh when the
            // block ends. It throws if ChannelsCollectionView is null.
            using (ChannelsCollectionView.DeferRefresh())
            {
                var _sortSettingsFromUserSettings = UserSettingsHelper.GetCrossChannelSortSettings();
                var sortOptionMatch = SortOptions.FirstOrDefault(x => x.Description == _sortSettingsFromUserSettings.SortDescription);
                if (sortOptionMatch != null)
                {
                    // The flag stops SelectedSortOption from choosing the first direction itself.
                    // If the saved direction is not found, SelectedSortDirection becomes null and
                    // no sort is applied.
                    _waitForSetFromUserSettings = true;
                    SelectedSortOption = sortOptionMatch;
                    SelectedSortDirection = SelectedSortOption.DirectionOptions.FirstOrDefault(x => x.Direction == _sortSettingsFromUserSettings.SortDirection);
                    _waitForSetFromUserSettings = false;
                }
            }
        }

        #region sort methods

        /// <summary>
        /// Method to set sort descriptions based on
        /// selected sort option
        /// </summary>
        /// <param name="sortDirection">sort direction to give elements</param>

        public void SetChannelListSort(SortDirection sortDirection)
        {
            // The sort is skipped until channels are loaded and an option is chosen.
            if (ChannelsCollectionView != null && SelectedSortOption != null)
            {
                ChannelsCollectionView.IsLiveGrouping = true;
                ChannelsCollectionView.SortDescriptions.Clear();

                var description = SelectedSortOption.Description;
                var direction = sortDirection.Direction;

                ChannelsCollectionView.SortDescriptions.Add(new SortDescription(description, direction));
                // Every applied sort is saved, including the one restored from settings at load.
                UserSettingsHelper.SaveCrossChannelSortSettings(description, direction);
            }
        }


        #endregion
        #endregion
    }
}
