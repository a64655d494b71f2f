/*
 * Holds the state of the one channel being viewed: the active channel view model, an optional
 * local and cloud pair it can toggle between, the key-card tiers with their breadcrumb trail, and
 * the search and sort settings. SetCurrentChannel or SetCurrentChannels must run before most other
 * members, since many of them dereference CurrentChannel. Each of them clears and disposes the
 * outgoing channel, restores key-card settings, builds the tiers and filters, then calls
 * NotifyChanges. The breadcrumb holds one chosen card per tier in tier order, and the
 * RemoveBreadCrumbsAfter overloads trim it when the user steps back. SetSearch and
 * SetSortDescriptions rebuild the sort choices from the search text and the channel's edit
 * visibility.
 */
using AVAIL.Infrastructure;
using AVAIL.Infrastructure.Collections;
using AVAIL.Infrastructure.Interfaces;
using AVAIL.Infrastructure.Models;
using Avail.UI.Helpers;
using Avail.UI.Interfaces;
using Avail.UI.Models;
using Avail.UI.UserSettings;
using Avail.UI.ViewModels;
using Avail.UI.Views;
using MahApps.Metro.Controls;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Avail.UI.ViewModels
{
    public class ChannelSelectedViewModel : ViewModelBase, IStatusProvider
    {
        private ChannelViewModel _currentChannel;
        private bool _isBusyLoadingPageOfContent;
        private bool _sidePanelIsOpen;
        private bool _showJumpToTop;
        private bool _fullPanelIsOpen;
        private bool _isSingleSelect;
        private bool _cancelAddContent;
        private bool _isSwitchingViewModes;
        private bool _areKeyCardsOn;
        private int _numKeyCardColumns;
        private MessageObject _messageObject;
        private List<KeyCardLayoutViewModel> _keyCardSets = new List<KeyCardLayoutViewModel>();
        private Layout _channelLayout = Layout.File;
        private RangeObservableCollection<KeyCardViewModel> _keyCards = new RangeObservableCollection<KeyCardViewModel>();
        private KeyCardLayoutViewModel _currentCardSet;
        private RangeObservableCollection<KeyCardViewModel> _breadCrumb = new RangeObservableCollection<KeyCardViewModel>();
        public DownloadsViewModel Downloads { get; private set; }

        private ICommand _clearSearchCommand;
        /// <summary>
        /// With _cloudChannelViewModel this holds the pair that ToggleCurrentChannel switches
        /// between; the cloud field is null after SetCurrentChannel and set only by
        /// SetCurrentChannels.
        /// </summary>
        private ChannelViewModel _localChannelViewModel;
        private ChannelViewModel _cloudChannelViewModel;
        private SortOption _selectedSortOption;
        private SortDirection _selectedSortDirection;
        private bool _waitForSetFromUserSettings;

        public MessageObject MessageObject
        {
            get => _messageObject;
            set
            {
                Set(ref _messageObject, value);
            }
        }

        public ChannelSelectedViewModel()
        {
            Downloads = new DownloadsViewModel();
        }

        public ChannelViewModel CurrentChannel
        {
            get
            {
                return _currentChannel;
            }
            set
            {
                SetObject(ref _currentChannel, value);
            }
        }
        public bool IsBusyLoadingPageOfContent
        {
            get => _isBusyLoadingPageOfContent;
            set => Set(ref _isBusyLoadingPageOfContent, value);
        }
        public bool SidePanelIsOpen
        {
            get { return _sidePanelIsOpen; }
            set
            {
                Set(ref _sidePanelIsOpen, value);
            }
        }

        public bool FullPanelIsOpen
        {
            get { return _fullPanelIsOpen; }
            set
            {
                Set(ref _fullPanelIsOpen, value);
            }
        }

        public bool ShowJumpToTop
        {
            get { return _showJumpToTop; }
            set
            {
                Set(ref _showJumpToTop, false);
            }
        }
        public bool IsSingleSelect
        {
            get { return _isSingleSelect; }
            set
            {
                Set(ref _isSingleSelect, value);
            }
        }
        public bool CancelAddContent
        {
            get { return _cancelAddContent; }
            set
            {
                Set(ref _cancelAddContent, value);
            }
        }
        public bool IsSwitchingViewModes
        {
            get { return _isSwitchingViewModes; }
            set { Set(ref _isSwitchingViewModes, value); }
        }

        public bool IsRefresh { get; set; }

        /// <summary>
        /// Recomputed on every read: flattens the selected cards of every tier into a new list, so
        /// callers get a snapshot and not a live view.
        /// </summary>
        public List<KeyCardViewModel> SelectedKeyCards
        {
            get
            {
                return KeyCardSets.SelectMany(x => x.KeyCards.Where(y => y.IsSelected)).ToList();
            }
        }

        public List<KeyCardLayoutViewModel> KeyCardSets
        {
            get
            {
                return _keyCardSets;
            }
            set
            {
                Set(ref _keyCardSets, value);
            }
        }

        public RangeObservableCollection<KeyCardViewModel> BreadCrumb
        {
            get
            {
                return _breadCrumb;
            }
            set
            {
                Set(ref _breadCrumb, value);
            }
        }

        public Layout ChannelLayout
        {
            get
            {
                return _channelLayout;
            }
            set
            {
                Set(ref _channelLayout, value);
            }
        }

        public bool AreKeyCardsOn
        {
            get
            {
                return _areKeyCardsOn;
            }
            set
            {
                // Persists the choice under CurrentChannel.Id before storing it, so CurrentChannel
                // must already be assigned when this setter runs.
                UserSettingsHelper.SaveKeyCardOnState(CurrentChannel.Id, value);

                Set(ref _areKeyCardsOn, value);
            }
        }
        /// <summary>
        /// True when the channel has no key-card tiers or the cards are switched off. For example,
        /// with two tiers and AreKeyCardsOn true it is false.
        /// </summary>
        public bool ShouldScroll { get { return !KeyCardSets.Any() || !AreKeyCardsOn; } }
        public event EventHandler OnSortOptionChanged;

        public ICommand ClearSearchCommand { get => _clearSearchCommand; set => _clearSearchCommand = value; }
        public int NumKeyCardColumns
        {
            get
            {
                return _numKeyCardColumns;
            }
            set
            {
                // Saved per channel id like AreKeyCardsOn, which again requires CurrentChannel to
                // be set first.
                UserSettingsHelper.SaveKeyCardColumns(CurrentChannel.Id, value);
                Set(ref _numKeyCardColumns, value);
            }
        }

        /// <summary>
        /// Computed from _keyCardSets. Because that list is changed in place,
        /// SetKeyCardSetsForChannel raises this property name itself.
        /// </summary>
        public Visibility KeyCardToggleOptionVisibility => _keyCardSets.Any() ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// Collapsed only for the SimpleFile layout; every other Layout value shows it.
        /// </summary>
        public Visibility LayoutVisibility => _channelLayout != Layout.SimpleFile ? Visibility.Visible : Visibility.Collapsed;

        public KeyCardLayoutViewModel CurrentCardSet
        {
            get => _currentCardSet;
            set
            {
                Set(ref _currentCardSet, value);
            }
        }
        public RangeObservableCollection<KeyCardViewModel> KeyCards
        {
            get
            {
                return _keyCards;
            }
            set
            {
                Set(ref _keyCards, value);
            }
        }

        public Status Status { get; set; }

        /// <summary>
        /// A tag search is any of: a selected category filter, at least one breadcrumb, or at least
        /// one selected card in any tier.
        /// </summary>
        public bool IsTagSearch => CurrentChannel != null && (CurrentChannel.Filters.IsItemSelected || BreadCrumb.Count > 0 || SelectedKeyCards.Count() > 0);
        public bool IsTextSearch => CurrentChannel != null && !string.IsNullOrEmpty(CurrentChannel.SearchValue.Trim());
        public ObservableCollection<SortOption> SortOptions { get; set; }

        public ObservableCollection<CategoryFilterViewModel> FilterOptions { get; set; }

        public SortOption SelectedSortOption
        {
            get => _selectedSortOption; set
            {
                Set(ref _selectedSortOption, value);

                // Choosing an option replaces SortDirections with that option's own direction list
                // and selects its first entry, so every change of option resets the direction.
                if (_selectedSortOption != null)
                {
                    SortDirections = new ObservableCollection<SortDirection>(_selectedSortOption.DirectionOptions);
                    SelectedSortDirection = SortDirections.FirstOrDefault();
                }
            }
        }

        private ObservableCollection<SortDirection> _sortDirections;

        public ObservableCollection<SortDirection> SortDirections
        {
            get => _sortDirections;
            set
            {
                Set(ref _sortDirections, value);
            }
        }

        public SortDirection SelectedSortDirection
        {
            get => _selectedSortDirection; set
            {
                Set(ref _selectedSortDirection, value);
            }
        }

        public void SetCurrentChannel(ChannelViewModel channelVM)
        {
            // Clear with its default reset disposes the outgoing channel and empties
            // DisabledContentMap before the new channel is stored.
            Clear();

            _localChannelViewModel = channelVM;
            _cloudChannelViewModel = null;
            // Assigns the backing field, skipping the property setter. It must come before the
            // next line, because the AreKeyCardsOn setter saves under CurrentChannel.Id.
            _currentChannel = channelVM;
            AreKeyCardsOn = CurrentChannel.ShowKeyCards;
            // Stored column counts of zero or less fall back to 4. For example, 0 gives 4 and 3
            // stays 3.
            NumKeyCardColumns = CurrentChannel.NumKeyCardColumns <= 0 ? 4 : CurrentChannel.NumKeyCardColumns;

            SetKeyCardSetsForChannel(CurrentChannel.KeyCardLayouts);
            SetSearchFilters();

            NotifyChanges();
        }

        public void SetCurrentChannels(ChannelViewModel localChannelVM, ChannelViewModel cloudChannelVM)
        {
            Clear();

            _localChannelViewModel = localChannelVM;
            _cloudChannelViewModel = cloudChannelVM;
            // With a pair, the cloud view model starts as the current one, and the local one is
            // reached through ToggleCurrentChannel.
            _currentChannel = cloudChannelVM;

            AreKeyCardsOn = CurrentChannel.ShowKeyCards;
            NumKeyCardColumns = CurrentChannel.NumKeyCardColumns <= 0 ? 4 : CurrentChannel.NumKeyCardColumns;

            SetKeyCardSetsForChannel(CurrentChannel.KeyCardLayouts);
            SetSearchFilters();

            NotifyChanges();
        }

        public void ToggleCurrentChannel()
        {
            // Switches to the other member of the pair. If the current channel matches neither
            // field, it stays unchanged, but NotifyChanges still runs.
            if (_currentChannel == _localChannelViewModel)
            {
                _currentChannel = _cloudChannelViewModel;
            }
            else if (_currentChannel == _cloudChannelViewModel)
            {
                _currentChannel = _localChannelViewModel;
            }

            NotifyChanges();
        }

        public IChannel GetCurrentChannelLink()
        {
            // Prefers the cloud channel whenever a pair is loaded, even while the local view model
            // is the current one.
            if(_cloudChannelViewModel != null)
            {
                return _cloudChannelViewModel.Channel;
            }

            return _currentChannel.Channel;
        }

        public void UpdateChannelDetails(IChannel channel)
        {
            if (channel is null)
            {
                return;
            }

            // Edits are applied only when the incoming channel's id matches the local view model's
            // channel. The cloud copy then gets the same name, description and preview image, so
            // both views show the edit.
            if(_localChannelViewModel != null && _localChannelViewModel.Channel.Id == channel.Id)
            {
                _localChannelViewModel.UpdateChannelEdits(channel);

                if(_cloudChannelViewModel != null)
                {
                    var copyChannel = _cloudChannelViewModel.Channel;
                    if (copyChannel != null)
                    {
                        copyChannel.Name = channel.Name;
                        copyChannel.Description = channel.Description;
                        copyChannel.PreviewImage = channel.PreviewImage;

                        _cloudChannelViewModel.UpdateChannelEdits(copyChannel);
                    }
                }
            }
        }

        public void PopulateContentList(IList<IContent> contentList)
        {
            var disabledContent = new List<IContent>();

            // DisabledContentMap is keyed by channel id. Items whose ids are in that channel's set
            // are passed on separately, so the channel view model can tell disabled content apart
            // from the full list.
            if (DisabledContentMap.TryGetValue(CurrentChannel.Id, out HashSet<Guid> contentIds))
            {
                foreach (var content in contentList.Where(x => contentIds.Contains(x.Id)))
                {
                    disabledContent.Add(content);
                }
            }

            CurrentChannel.PopulateContentList(contentList, disabledContent);
        }

        public void SetChannelChanges(Guid channelId, ChannelChangeItems changes)
        {
            if (CurrentChannel == null)
            {
                return;
            }

            // The local view model is matched first, then the cloud one. If neither id matches,
            // the change count is ignored.
            var channel = 
                _localChannelViewModel.Id == channelId ? _localChannelViewModel :
                _cloudChannelViewModel != null && _cloudChannelViewModel.Id == channelId ? _cloudChannelViewModel : null;

            if(channel != null)
            {
                channel.SetChangesCount(changes.Total);
                channel.SetIsUploading(false);
            }


        }

        /// <summary>
        /// Resets and disposes only the current channel, whereas DisposeChannels below handles both
        /// members of a pair. Both methods empty DisabledContentMap.
        /// </summary>
        public void DisposeCurrentChannel()
        {
            if (CurrentChannel != null)
            {
                CurrentChannel.Reset();

                CurrentChannel.Dispose();
            }

            DisabledContentMap.Clear();
        }

        public void DisposeChannels()
        {
            if(_localChannelViewModel != null)
            {
                _localChannelViewModel.Reset();
                _localChannelViewModel.Dispose();
            }

            if(_cloudChannelViewModel != null)
            {
                _cloudChannelViewModel.Reset();
                _cloudChannelViewModel.Dispose();
            }

            DisabledContentMap.Clear();
        }

        public void Clear(bool reset = true)
        {
            if (CurrentChannel != null)
            {
                // Crumbs, visible key cards and channel contents are always emptied. Disposal
                // happens only when reset is true, so Clear(false) keeps the channel reusable.
                ClearCrumbs();
                KeyCards.Clear();
                CurrentChannel.Clear();

                if (reset)
                {
                    DisposeCurrentChannel();
                }
            }

            // Raised even when there was no channel to clear.
            NotifyPropertyChanged(nameof(CurrentChannel));
        }

        /// <summary>
        /// Layouts replace the existing tier list, which this method clears first.
        /// Layouts with a SortOrder of 0 or less are skipped, and the rest are kept in ascending
        /// SortOrder.
        /// </summary>
        public void SetKeyCardSetsForChannel(IEnumerable<KeyCardLayout> keyCards)
        {
            ClearCrumbs();
            _keyCardSets.Clear();

            foreach (var card in keyCards.OrderBy(x => x.SortOrder).Where(x => x.SortOrder > 0))
            {
                _keyCardSets.Add(new KeyCardLayoutViewModel(card));
            }

            // KeyCardSets itself raises no change here, because the list instance is reused.
            NotifyPropertyChanged(nameof(KeyCardToggleOptionVisibility));
        }

        public KeyCardLayoutViewModel GetFirstKeyCardLayout()
        {
            return _keyCardSets.FirstOrDefault();
        }

        public KeyCardLayoutViewModel GetPreviousKeyCardLayout(KeyCardLayoutViewModel keyCardLayout)
        {
            // IndexOf gives -1 for a layout not in the list, so both the first layout (index 0 - 1
            // = -1) and an unknown one (-2) return null.
            int index = _keyCardSets.IndexOf(keyCardLayout) - 1;

            if (index < 0)
            {
                return null;
            }

            return _keyCardSets[index];
        }

        public KeyCardLayoutViewModel GetNextKeyCardLayout(KeyCardLayoutViewModel keyCardLayout)
        {
            // An unknown layout gives -1 + 1 = 0, so it returns the first layout rather than null.
            // The last layout returns null.
            int index = _keyCardSets.IndexOf(keyCardLayout) + 1;

            if (_keyCardSets.Count <= index)
            {
                return null;
            }

            return _keyCardSets[index];
        }

        public KeyCardLayoutViewModel GetNextKeyCardLayout(KeyCardViewModel keyCard)
        {
            // Uses the card's Parent to find the tier that follows the card's own tier.
            return GetNextKeyCardLayout(keyCard.Parent);
        }

        public void AddKeyCardLayoutToBreadcrumb(KeyCardViewModel value)
        {
            _breadCrumb.Add(value);
            NotifyChanges();
        }

        public void RemoveBreadCrumbsAfter(KeyCardLayout cardlayout)
        {
            // Tier 1 is the first tier, so stepping back to it removes every crumb.
            if (cardlayout.SortOrder == 1)
            {
                ClearCrumbs();

                return;
            }

            // Keeps only the crumbs of tiers before this one, walking backwards so that removals
            // do not shift the indices still to visit. For example, with SortOrder 3 and five
            // crumbs, indices 4, 3 and 2 are removed and two crumbs remain.
            for (int start = cardlayout.SortOrder - 1, i = _breadCrumb.Count() - 1; i >= start; i--)
            {
                _breadCrumb.RemoveAt(i);
            }
        }

        public void RemoveBreadCrumbsAfter(KeyCardViewModel card)
        {
            // Deselects any selected cards in the tier on screen before trimming the trail.
            CurrentCardSet?.KeyCards.Where(x => x.IsSelected)
                .ToList().ForEach(x => x.IsSelected = false);

            // Removes and deselects every crumb after the given card. With crumbs A, B, C, D and
            // card B at index 1, D and then C are removed. A card missing from the trail gives a
            // start of -1, which removes all crumbs.
            for (int start = _breadCrumb.IndexOf(card), i = _breadCrumb.Count() - 1; i > start; i--)
            {
                _breadCrumb[i].IsSelected = false;
                _breadCrumb.RemoveAt(i);
            }
        }

        public void ClearCrumbs()
        {
            _breadCrumb.ClearAll();
        }

        public void SetKeyCards(RangeObservableCollection<KeyCardViewModel> cards)
        {
            // Ignored while a page of content is loading, so the cards already shown stay in
            // place.
            if (IsBusyLoadingPageOfContent)
            {
                return;
            }

            // On refresh the current cards are copied to a list before KeyCards is cleared, which
            // would otherwise empty the source. Otherwise only visible cards are kept, ordered by
            // TagValue.
            var list = IsRefresh ? _keyCards.ToList() : cards.Where(x => x.IsVisible).OrderBy(x => x.TagValue).ToList();

            KeyCards.Clear();

            KeyCards.AddRange(list);

            CurrentChannel.Filters.NotifyChanges();
        }

        public void ClearKeyCards()
        {
            KeyCards.ClearAll();
        }

        public void SetSearchFilters()
        {
            // Rebuilt as a new collection each time with the same two boolean filters, flag and
            // related content.
            FilterOptions = new ObservableCollection<CategoryFilterViewModel>
            {
                new CategoryFilterViewModel("Flagged Content", BoolQueryField.Flag),
                new CategoryFilterViewModel("Has Related Content", BoolQueryField.Related)
            };
        }

        public void SetSearch(string terms)
        {
            // Null becomes an empty string and surrounding spaces are dropped before comparing.
            terms = terms?.Trim() ?? String.Empty;

            var isTextSearch = !String.IsNullOrEmpty(terms);
            // A search is new only when the trimmed terms are not empty and differ from the stored
            // SearchValue. For example, stored "cat" and input " cat " give a text search that is
            // not new.
            var isNewTextSearch = isTextSearch && (string.IsNullOrEmpty(CurrentChannel.SearchValue) || !CurrentChannel.SearchValue.Equals(terms));

            CurrentChannel.SearchValue = terms;

            SetSortDescriptions(isTextSearch, isNewTextSearch);
        }

        public void SetSortDescriptions(bool isTextSearch = false, bool isNewTextSearch = false)
        {
            SortOption relevanceSort = Helpers.SortOptions.RelevanceSort;
            var sortOptions = new List<SortOption> { Helpers.SortOptions.NameSort, Helpers.SortOptions.DateCreatedContentSort };

            // Sorting by modification date is offered only when the channel's edit option is
            // visible.
            if (CurrentChannel.EditChannelVisibilty == Visibility.Visible)
            {
                sortOptions.Add(Helpers.SortOptions.DateModifiedSort);
            }

            if (isTextSearch)
            {
                sortOptions.Add(relevanceSort);
            }

            SortOptions = new ObservableCollection<SortOption>(sortOptions);
            // Relevance is selected only for a new text search. Repeating the same search, as in
            // the " cat " case, falls back to the first option, name.
            SelectedSortOption = isTextSearch && isNewTextSearch ? relevanceSort : SortOptions.First();

            // Needed only when the option setter above left the direction null.
            SelectedSortDirection = SelectedSortDirection ?? SelectedSortOption.DirectionOptions.First();

            NotifyChanges();
        }
    }
}
