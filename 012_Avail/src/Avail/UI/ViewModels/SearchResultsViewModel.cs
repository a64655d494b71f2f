/*
 * Holds the state of a search results view: the content found, the channels it came from, and the
 * channel groups those channels are sorted into. Callers stage groups with AddChannelGroup and
 * register channels with AddChannel, which attaches each channel to its staged groups.
 * SetChannelGroups(clear: true) then publishes the non-empty groups to ChannelGroups.
 * PopulateContentList wraps each batch of content in view models, resolving content channels
 * against ChannelsResult, so channels must be added before the content that refers to them. Sort
 * options depend on whether the search has text, and CleanupView or ClearChannels reset the view
 * between searches.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Avail.UI.Extensions;
using Avail.UI.Helpers;
using Avail.UI.Interfaces;
using Avail.UI.Models;
using AVAIL.Infrastructure;
using AVAIL.Infrastructure.Events;
using AVAIL.Infrastructure.Interfaces;
using AVAIL.Infrastructure.Models;

namespace Avail.UI.ViewModels
{
    public class SearchResultsViewModel : ViewModelBase
    {
        private string _searchValue;
        private ChannelViewModel _currentSelectedChannel;
        public ObservableCollection<ContentViewModel> ContentList
        {
            get { return _contentList; }
            set { Set(ref _contentList, value); }
        }
        public ObservableCollection<ChannelViewModel> ChannelsResult
        {
            get { return _channels; }
            set { Set(ref _channels, value); }
        }
        public ObservableCollection<ChannelGroupViewModel> ChannelGroups
        {
            get { return _channelGroups;}
            set { Set(ref _channelGroups, value); }
        }
        public Status Status { get; set; }
        public string SearchValue
        {
            get { return _searchValue; }
            set { Set(ref _searchValue, value); }
        }
        public ChannelViewModel SelectedCurrentChannel
        {
            get { return _currentSelectedChannel; }
            set { Set(ref _currentSelectedChannel, value); }
        }

        private bool _isBusyLoadingPageOfContent;
        public bool IsBusyLoadingPageOfContent
        {
            get { return _isBusyLoadingPageOfContent; }
            set { Set(ref _isBusyLoadingPageOfContent, value); }
        }

        /// <summary>
        /// In a group search the same ChannelViewModel can sit in several groups, because
        /// AddChannel adds one instance to every matching group. Distinct keeps a channel selected
        /// in two groups from being counted twice.
        /// </summary>
        public IList<ChannelViewModel> SelectedChannels
        {
            get
            {
                if (IsGroupSearch)
                {
                    return ChannelGroups.SelectMany(x => x.Channels).Where(x => x.IsSelected).Distinct().ToList();
                }

                return ChannelsResult.Where(x => x.IsSelected).ToList();
            }
        }
        ContentViewModel _content;
        public ContentViewModel CurrentSelectedContent
        {
            get { return _content; }
            set
            {
                if (_content != null)
                {
                    _content = null;
                }

                Set(ref _content, value);
            }
        }
        /// <summary>
        /// Paging state for loading content page by page; Initialize starts the token at "START"
        /// and the page count at 0.
        /// </summary>
        private string _pagingState;
        private bool _allPagesLoaded;
        private int _numPagesLoaded;
        public IList<ContentViewModel> SelectedItems => ContentList.Where(x => x.IsSelected).ToList();
        public FiltersViewModel Filters
        {
            get { return _filtersViewModel; }
            set { Set(ref _filtersViewModel, value); }
        }
        public string PagingState
        {
            get { return _pagingState; }
            set { Set(ref _pagingState, value); }
        }
        public bool AllPagesLoaded
        {
            get { return _allPagesLoaded; }
            set { Set(ref _allPagesLoaded, value); }
        }
        public int NumberOfPagesLoaded
        {
            get { return _numPagesLoaded; }
            set { Set(ref _numPagesLoaded, value); }
        }
        public int ContentCount
        {
            get { return _contentCount; }
            set { Set(ref _contentCount, value); }
        }
        /// <summary>
        /// The field is static, so every instance shares one view mode and a change made through
        /// one instance is seen by all of them.
        /// </summary>
        private static ViewMode _viewMode = ViewMode.LargeIcon;
        public ViewMode ViewMode
        {
            get { return _viewMode; }
            set { Set(ref _viewMode, value); }
        }
        public double IconRatio
        {
            get { return _iconRatio; }
            set { Set(ref _iconRatio, value); }
        }
        private bool _showJumpToTop;
        public bool ShowJumpToTop
        {
            get { return _showJumpToTop; }
            set { Set(ref _showJumpToTop, value); }
        }
        private bool _isSwitchingViewModes;
        public bool IsSwitchingViewModes
        {
            get { return _isSwitchingViewModes; }
            set { Set(ref _isSwitchingViewModes, value); }
        }
        public DownloadsViewModel Downloads { get; private set; } = new DownloadsViewModel();
        private ObservableCollection<ContentViewModel> _contentList;
        private ObservableCollection<ChannelViewModel> _channels;
        private ObservableCollection<ChannelGroupViewModel> _channelGroups;
        /// <summary>
        /// Staging list that AddChannelGroup and AddChannel fill; ChannelGroups only receives its
        /// contents when SetChannelGroups runs with clear set.
        /// </summary>
        private ObservableCollection<ChannelGroupViewModel> _tempChannelGroups;
        private int _contentCount;
        private bool _isGroupSearch;
        public bool IsGroupSearch
        {
            get => _isGroupSearch;
            set => Set(ref _isGroupSearch, value);
        }

        AddinApplication _currentAddin;
        public bool IsAddinSearch => CurrentAddin != null;
        /// <summary>
        /// IsAddinSearch is computed from CurrentAddin, so the setter raises its change
        /// notification by hand.
        /// </summary>
        public AddinApplication CurrentAddin
        {
            get { return _currentAddin; }
            set 
            {
                Set(ref _currentAddin, value);
                NotifyPropertyChanged(nameof(IsAddinSearch));
            }
        }
        double _iconRatio;
        FiltersViewModel _filtersViewModel;

        public ObservableCollection<SortOption> SortOptions { get; set; }
        public ObservableCollection<CategoryFilterViewModel> FilterOptions { get; set; }

        SortOption _selectedSortOption;
        /// <summary>
        /// Picking a sort option replaces the list of directions with that option's own and selects
        /// its first direction. A null option leaves the current directions unchanged.
        /// </summary>
        public SortOption SelectedSortOption
        {
            get { return _selectedSortOption; }
            set
            {
                Set(ref _selectedSortOption, value);
                if (_selectedSortOption != null)
                {
                    SortDirections = new ObservableCollection<SortDirection>(_selectedSortOption.DirectionOptions);
                    SelectedSortDirection = SortDirections.FirstOrDefault();
                }
            }
        }

        ObservableCollection<SortDirection> _sortDirections;
        public ObservableCollection<SortDirection> SortDirections
        {
            get { return _sortDirections; }
            set { Set(ref _sortDirections, value); }
        }

        SortDirection _selectedSortDirection;
        public SortDirection SelectedSortDirection
        {
            get { return _selectedSortDirection; }
            set { Set(ref _selectedSortDirection, value); }
        }

        public SearchResultsViewModel()
        {
            Initialize();
        }

        /// <summary>
        /// Writes the field directly, bypassing the CurrentSelectedContent setter and its Set call.
        /// </summary>
        public void SetContent(ContentViewModel content)
        {
            _content = content;
        }

        /// <summary>
        /// Disposes every item, walking from the end, and nulls its slot before the collection is
        /// emptied.
        /// </summary>
        public void CleanupContentList()
        {
            if (_contentList != null)
            {
                for (int x = _contentList.Count - 1; x > -1; x--)
                {
                    _contentList[x].Dispose();
                    _contentList[x] = null;
                }
               
                _contentList.Clear();     
            }
        }

        /// <summary>
        /// A refresh only drops the content, keeping channels and groups so the same scope can be
        /// reloaded. A full cleanup also empties the staged groups, the published groups and the
        /// channel list.
        /// </summary>
        public void CleanupView(bool isRefresh = false)
        {
            CleanupContentList();

            if (isRefresh) return;

            _tempChannelGroups.Clear();
            _channelGroups.Clear();
            _channels.Clear();
        }

        public void ClearChannelGroups()
        {
            _tempChannelGroups.Clear();
            _channelGroups.Clear();
        }

        /// <summary>
        /// Returns only the view models added by this call, so a caller loading a further page can
        /// act on just that page.
        /// </summary>
        public IEnumerable<ContentViewModel> PopulateContentList(IList<IContent> contentList)
        {
            if (_contentList == null)
            {
                _contentList = new ObservableCollection<ContentViewModel>();
            }
            var newItems = new ObservableCollection<ContentViewModel>();
            foreach (var content in contentList)
            {
                var contentChannels = new List<IChannel>();
                var sourceChannel = default(ChannelViewModel);

                // The source channel is matched either by its own Id or by the SourceChannelId of
                // a loaded channel, and it goes first in the content's channel list.
                if (content.SourceChannelId != Guid.Empty)
                {
                    sourceChannel = ChannelsResult.FirstOrDefault(x => x.Id == content.SourceChannelId || x.Channel.SourceChannelId == content.SourceChannelId);
                    if (sourceChannel != null)
                    {
                        contentChannels.Add(sourceChannel.Channel);
                    }
                }

                foreach (var channel in content.Channels)
                {
                    var foundChannel = ChannelsResult.FirstOrDefault(x => x.Id == channel.Id || x.Channel.SourceChannelId == channel.Id);
                    // Channels not present in ChannelsResult are dropped, and the source channel
                    // is not added twice. For example, with loaded channels A (Id a) and B (Id b,
                    // source s), content with source s and channels [a, b] gives [B, A]: B matches
                    // s, a adds A, and b is skipped because it resolves to B again.
                    if (foundChannel != null && foundChannel.Id != sourceChannel?.Id)
                    {
                        contentChannels.Add(foundChannel.Channel);
                    }
                }

                // Overwrites the content's own channel list with the resolved channels.
                content.Channels = contentChannels;

                var contentVM = ContentViewModel.CreateContentViewModel(content);
                contentVM.SearchMatch = SearchValue;


                // Duplicates are judged by Avaid against the items already in the list before this
                // batch.
                if (!_contentList.Any(x => x.Avaid == contentVM.Avaid))
                {
                    newItems.Add(contentVM);
                }
            }

            _contentList.AddRange(newItems);

            return newItems;
        }

        public bool HasChannelGroups()
        {
            return _tempChannelGroups.Any();
        }

        public void AddChannelGroup(ChannelGroupViewModel channelGroup)
        {
            _tempChannelGroups.Add(channelGroup);
        }

        /// <summary>
        /// Nothing is published unless clear is true; otherwise the call only ensures the
        /// collection exists.
        /// </summary>
        public void SetChannelGroups(bool clear = false, bool orderGroups = false)
        {
            if (_channelGroups == null)
            {
                _channelGroups = new ObservableCollection<ChannelGroupViewModel>();
            }

            if (clear)
            {
                _channelGroups.Clear();

                // Empty groups are dropped from the staging list; walking backwards keeps removals
                // from shifting items that have not been checked yet.
                for (int i = _tempChannelGroups.Count - 1; i >= 0; i--)
                {
                    var group = _tempChannelGroups[i];
                    if(group != null && !group.Channels.Any())
                    {
                       _tempChannelGroups.Remove(group);
                    }
                }
                
                // Search-result groups come first, ordered by the total ContentCount of their
                // channels, followed by the other groups in staging order. For example, groups S1
                // (3+4=7), S2 (10) and N gives S2, S1, N.
                if (orderGroups)
                {
                    var searchResultChannelGroups = _tempChannelGroups.Where(x => x.IsSearchResult).OrderByDescending(x =>  x.Channels.Sum(y => y.ContentCount)).ToList();
                    var nonSearchResultChannelGroups = _tempChannelGroups.Where(x => !x.IsSearchResult).ToList();

                    _channelGroups.AddRange(searchResultChannelGroups);
                    _channelGroups.AddRange(nonSearchResultChannelGroups);
                }
                else
                {
                    _channelGroups.AddRange(_tempChannelGroups);
                }

                // The collection instance stays the same, so the change is announced explicitly
                // after it is refilled.
                NotifyPropertyChanged(nameof(ChannelGroups));
            }
        }

        /// <summary>
        /// Disposes the selected channel as well as unlinking it, and clears the selected content
        /// through its field.
        /// </summary>
        public void ClearChannels()
        {
            ChannelsResult.Clear();
            SelectedCurrentChannel?.Dispose();
            SelectedCurrentChannel = null;
            _content = null;
        }

        /// <summary>
        /// A channel belongs to a staged group when that group's model lists either the channel's
        /// Id or its SourceChannelId. It is added to each such group's Channels at most once.
        /// </summary>
        public void AddChannel(ChannelViewModel channel)
        {
            if (!_channels.Contains(channel))
            {
                _channels.Add(channel);

            }

            var matchingChannelGroups = _tempChannelGroups.Where(x => x.Channels != null && x.ChannelGroup.Channels.Any(y => y.Id == channel.Id || y.Id == channel.Channel.SourceChannelId));

            foreach (var matches in matchingChannelGroups)
            {
                if (!matches.Channels.Any(x => x.Id == channel.Id || x.Id == channel.Channel.SourceChannelId))
                {
                    matches.Channels.Add(channel);
                }
            }

            // A channel that matches no group falls into the group whose Id is Guid.Empty, if one
            // was staged. If none was staged, the channel stays only in ChannelsResult.
            if (!matchingChannelGroups.Any())
            {
                var nullGroup = _tempChannelGroups.FirstOrDefault(x => x.Id == Guid.Empty);
                if (nullGroup != null && !nullGroup.Channels.Any(x => x.Id == channel.Id || x.Id == channel.Channel.SourceChannelId))
                {
                    nullGroup.Channels.Add(channel);
                }
            }
        }

        public void ExpandFirstChannelGroup()
        {
            var group = ChannelGroups.FirstOrDefault();
            if (group != null)
            {
                group.IsExpanded = true;
            }
        }

        public void SetSearchFilters()
        {
            FilterOptions = new ObservableCollection<CategoryFilterViewModel>
            {
                new CategoryFilterViewModel("Flagged Content", BoolQueryField.Flagged),
                new CategoryFilterViewModel("Has Related Content", BoolQueryField.Groupable),
            };
        }
        /// <summary>
        /// Null terms become empty, and surrounding spaces are trimmed before the terms are stored.
        /// Any text at all makes it a text search. A refresh keeps the current sort choices instead
        /// of rebuilding them.
        /// </summary>
        public void SetSearch(string terms, bool isRefresh = false)
        {            
            terms = terms?.Trim() ?? string.Empty;
            var isTextSearch = !string.IsNullOrEmpty(terms);
            SearchValue = terms;
            if (!isRefresh)
            {
                SetSortDescriptions(isTextSearch);
            }
        }

        /// <summary>
        /// Relevance is offered, and preselected, only for a text search; otherwise the first
        /// option, name sorting, is chosen. Setting SelectedSortOption already picks that option's
        /// first direction, so the fallback on the next line only applies if that left the
        /// direction null.
        /// </summary>
        public void SetSortDescriptions(bool isTextSearch = false)
        {
            var relevanceSort = Helpers.SortOptions.RelevanceSort;
            var sortOptions = new List<SortOption> { Helpers.SortOptions.NameSort, Helpers.SortOptions.DateCreatedContentSort };
            if (isTextSearch)
                sortOptions.Add(relevanceSort);
            SortOptions = new ObservableCollection<SortOption>(sortOptions);
            SelectedSortOption = isTextSearch ? relevanceSort : SortOptions.First();
            SelectedSortDirection = SelectedSortDirection ?? SelectedSortOption.DirectionOptions.First();
            NotifyChanges();
        }

        /// <summary>
        /// The collections are created before SetSortDescriptions runs, and each member that uses
        /// them later relies on them being non-null.
        /// </summary>
        private void Initialize()
        {
            Filters = new FiltersViewModel();
            _channels = new ObservableCollection<ChannelViewModel>();
            _tempChannelGroups = new ObservableCollection<ChannelGroupViewModel>();
            _channelGroups = new ObservableCollection<ChannelGroupViewModel>();
            _contentList = new ObservableCollection<ContentViewModel>();
            _numPagesLoaded = 0;
            _pagingState = "START";
            SetSearchFilters();
            SetSortDescriptions();
        }
    }
}
