/*
 * Drives a search box with two drop-down lists: a static list of channels, channel groups,
 * applications and channel tags that is filtered locally as the user types, and a dynamic list of
 * recent searches filled by AddRecentSearchResults. Typing is debounced by a timer, and when it
 * fires FilterSearchBoxItems zeroes the per-type counters, reapplies the combined filter and
 * passes the text to the load command. The combined filter runs IsListItemMatch, which understands
 * "in:" and "for:" tokens, and IsItemVisible, which caps each item type at five results while no
 * scope is set. An optional search scope narrows the recent searches, hides some static items and
 * changes the text shown when the box is closed.
 */
using Avail.UI.Commands;
using Avail.UI.Helpers;
using AVAIL.Infrastructure;
using AVAIL.Infrastructure.Collections;
using AVAIL.Infrastructure.Enums;
using RecentSearch = Hydrogen.Net.Core.Models.RecentSearch;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using TimersForms = System.Windows.Forms;

namespace Avail.UI.ViewModels
{
    public class SearchViewModel : ViewModelBase
    {
        /// <summary>
        /// Holds the "in:" and "for:" options built by the constructor; picking either runs
        /// SetFilterOptionCommand.
        /// </summary>
        public List<SearchScopeFilterItemOption> FilterInOptions { get; set; } = new List<SearchScopeFilterItemOption>();

        #region Properties

        /// <summary>
        /// Recent-search items, grouped by type and shown newest first through their view;
        /// AddRecentSearchResults replaces the whole contents each time.
        /// </summary>
        public RangeObservableCollection<SearchItem> DynamicSearchBoxItems { get; } = new RangeObservableCollection<SearchItem>();

        /// <summary>
        /// Items added by the Add methods; what the user sees is shaped by
        /// StaticSearchBoxListCollectionView, not by this collection.
        /// </summary>
        public RangeObservableCollection<SearchItem> StaticSearchBoxItems { get; } = new RangeObservableCollection<SearchItem>();

        public ListCollectionView DynamicSearchBoxListCollectionView { get; set; }

        public ListCollectionView StaticSearchBoxListCollectionView { get; set; }

        public string ClosedSearchBoxText
        {
            get { return _closedSearchBoxText; }
            set { Set(ref _closedSearchBoxText, value); }
        }

        /// <summary>
        /// Computed from IsScoped with no backing field, so its change is raised by hand in
        /// SetClosedSearchText.
        /// </summary>
        public Visibility ScopeVisibility
        {
            get
            {
                if (!IsScoped) return Visibility.Collapsed;

                return Visibility.Visible;
            }
        }

        public bool IsScoped
        {
            get { return _searchScope != null; }
        }

        public SearchScopeViewModel SearchScope
        {
            get { return _searchScope; }
            // Setting the scope, including to null, rebuilds the closed text straight away, and
            // that also raises ScopeVisibility.
            set
            {
                Set(ref _searchScope, value);
                SetClosedSearchText();
            }
        }

        public Visibility TextVisibility
        {
            get { return _textVisibility; }
            set { Set(ref _textVisibility, value); }
        }

        public Visibility FilterOptionsVisibility
        {
            get { return _filterOptionsVisibility; }
            set { Set(ref _filterOptionsVisibility, value); }
        }

        public Visibility SearchBoxControlVisibility
        {
            get { return _searchBoxControlVisibility; }
            set { Set(ref _searchBoxControlVisibility, value); }
        }

        public string TextBoxValue
        {
            get { return _textBoxValue; }

            set
            {
                Set(ref _textBoxValue, value);

                if (_typingTimer == null)
                {
                    // The timer is created once per instance; 400 ms is the pause after the last
                    // keystroke before filtering runs.
                    _typingTimer = new TimersForms.Timer
                    {
                        Interval = 400
                    };

                    _typingTimer.Tick += HandleTypingTimerTimeout;
                }

                // Stopping before starting restarts the countdown, so a burst of keystrokes
                // produces one filter pass after the last of them.
                _typingTimer.Stop();
                _typingTimer.Start();
            }
        }

        #endregion

        #region Constructors

        public SearchViewModel()
        {
            // The default view is shared by every binding to the same collection, so the filter,
            // sort and grouping set here apply wherever StaticSearchBoxItems is shown.
            StaticSearchBoxListCollectionView = CollectionViewSource.GetDefaultView(StaticSearchBoxItems) as ListCollectionView;

            // The as-cast yields null if the default view is not a ListCollectionView, and in that
            // case the static list gets no filter, sort or grouping.
            if (StaticSearchBoxListCollectionView != null)
            {
                SetStaticFiltering();
                SetStaticSorting();
                SetStaticGrouping();
            }

            DynamicSearchBoxListCollectionView = CollectionViewSource.GetDefaultView(DynamicSearchBoxItems) as ListCollectionView;
            if (DynamicSearchBoxListCollectionView != null)
            {
                // Live grouping and sorting regroup and reorder items when their ItemType or Date
                // changes, not only when items are added.
                DynamicSearchBoxListCollectionView.IsLiveGrouping = true;
                DynamicSearchBoxListCollectionView.GroupDescriptions.Add(new PropertyGroupDescription("ItemType"));
                DynamicSearchBoxListCollectionView.IsLiveSorting = true;
                DynamicSearchBoxListCollectionView.SortDescriptions.Add(new SortDescription("Date", ListSortDirection.Descending));
            }

            CreateSeacrhScopeFilterItems();
        }

        #endregion Constructors

        #region Fields

        private Visibility _searchBoxControlVisibility = Visibility.Collapsed;
        private Visibility _textVisibility = Visibility.Collapsed;
        private string _textBoxValue = string.Empty;
        private string _closedSearchBoxText = DEFAULT_SEARCH_TEXT;
        /// <summary>
        /// Combines IsListItemMatch and IsItemVisible into the single predicate assigned to the
        /// static view's Filter.
        /// </summary>
        private readonly GroupFilter _groupFilter = new GroupFilter();

        public const string DEFAULT_SEARCH_TEXT = "Search Across All Channels";

        /// <summary>
        /// Caps both the number of recent searches kept and the number of static results shown per
        /// item type while unscoped.
        /// </summary>
        private const int MAX_RESULT_COUNT = 5;

        private TimersForms.Timer _typingTimer;
        private Visibility _filterOptionsVisibility;
        private SearchScopeViewModel _searchScope;
        /// <summary>
        /// Per-pass counters that IsItemVisible increments; they must be zeroed before each filter
        /// pass, or the cap would keep counting items from earlier passes.
        /// </summary>
        private int _channelCount = 0;
        private int _channelGroupCount = 0;
        private int _applicationCount = 0;
        /// <summary>
        /// Set by IsListItemMatch when an in: or for: token applies, lifting the per-type cap.
        /// </summary>
        private bool _noMaxResultsCount = false;

        #endregion

        #region Methods

        /// <summary>
        /// Rebuilds the recent list from scratch, walking the searches newest first and keeping at
        /// most five that fit the scope. With eight unscoped searches, only the five newest are
        /// added, in one AddRange.
        /// </summary>
        public void AddRecentSearchResults(List<RecentSearch> searches)
        {
            DynamicSearchBoxItems.Clear();

            int resultCount = 0;
            List<SearchItem> searchItems = new List<SearchItem>();

            foreach (RecentSearch search in searches.OrderByDescending(x => x.Date))
            {
                if (IsScoped)
                {
                    // A channel group or application scope keeps only searches with no channel (an
                    // empty ChannelId), while a channel scope keeps only that channel's searches.
                    // Other scopes keep everything.
                    if ((SearchScope.ChannelGroup != null || SearchScope.Application != null) && search.ChannelId != Guid.Empty)
                        continue;

                    else if (SearchScope.Channel != null && search.ChannelId != SearchScope.Channel.Id)
                        continue;

                    searchItems.Add(new SearchItem(search));
                    resultCount++;
                }
                else
                {
                    searchItems.Add(new SearchItem(search));
                    resultCount++;
                }

                // The break fires once five items are kept, so older searches are never looked at.
                if (resultCount >= MAX_RESULT_COUNT)
                {
                    break;
                }
            }

            DynamicSearchBoxItems.AddRange(searchItems);
        }

        public void AddChannelTags(ChannelViewModel channel, bool refresh = false)
        {
            // ToHashSet with the channel-tag comparer collapses tags of this channel that repeat
            // the same text.
            var newTags = channel.Parameters.Select(tag => new SearchItem(channel, tag.Value)).ToHashSet(new ChannelTagSearchItemComparer());
            var oldTags = StaticSearchBoxItems.Where(x => x.ItemType == SearchItemType.ChannelParameter).ToHashSet(new ChannelTagSearchItemComparer());

            // Only the items of newTags that Except does not find in oldTags are added.
            StaticSearchBoxItems.AddRange(newTags.Except(oldTags));

            // Counters are zeroed before Refresh because the refresh reruns IsItemVisible over
            // every item, and the cap must start from zero.
            if (refresh)
            {
                ResetResultCounts();
                StaticSearchBoxListCollectionView.Refresh();
            }
        }

        public void AddChannels(IEnumerable<ChannelViewModel> channels, bool refresh = false)
        {
            // Favorite or recent channels come first in the added range; the static view then
            // applies its own sort on top.
            IEnumerable<SearchItem> newChannels = channels.OrderByDescending(x => x.IsFavorite || x.IsRecent).Select(channel => new SearchItem(channel));

            StaticSearchBoxItems.AddRange(newChannels);

            if (refresh)
            {
                ResetResultCounts();
                StaticSearchBoxListCollectionView.Refresh();
            }
        }

        public void AddChannelGroups(IEnumerable<ChannelGroupViewModel> channelGroups, bool refresh = false)
        {
            // Groups with an empty id are skipped.
            IEnumerable<SearchItem> newChannelGroups = channelGroups.Where(x => x.Id != Guid.Empty).Select(channelgroup => new SearchItem(channelgroup));

            StaticSearchBoxItems.AddRange(newChannelGroups);

            if (refresh)
            {
                ResetResultCounts();
                StaticSearchBoxListCollectionView.Refresh();
            }
        }

        public void AddApplications(IEnumerable<ApplicationViewModel> applications, bool refresh = false)
        {
            // Applications without any channel group are left out of the search list.
            IEnumerable<SearchItem> newapplications = applications.Where(x => x.ChannelGroups.Any()).Select(application => new SearchItem(application));

            StaticSearchBoxItems.AddRange(newapplications);

            if (refresh)
            {
                ResetResultCounts();
                StaticSearchBoxListCollectionView.Refresh();
            }
        }

        private void ResetResultCounts()
        {
            _channelCount = 0;
            _channelGroupCount = 0;
            _applicationCount = 0;
            _noMaxResultsCount = false;
        }

        /// <summary>
        /// Builds the text shown when the box is closed. For example, with scope text "Sales" and
        /// typed "q1", it shows "Search Sales: q1"; unscoped with nothing typed, it falls back to
        /// DEFAULT_SEARCH_TEXT.
        /// </summary>
        public void SetClosedSearchText()
        {
            if (IsScoped)
            {
                ClosedSearchBoxText = (!string.IsNullOrWhiteSpace(_textBoxValue)) ? "Search " + SearchScope.ScopeText + ": " + _textBoxValue : "Search " + SearchScope.ScopeText;
            }
            else
            {
                ClosedSearchBoxText = (!string.IsNullOrWhiteSpace(_textBoxValue)) ? "Search: " + _textBoxValue : DEFAULT_SEARCH_TEXT;
            }

            // ScopeVisibility has no setter, so this is the point where bindings learn that the
            // scope may have changed.
            NotifyPropertyChanged("ScopeVisibility");
        }

        public void ClearSearchScope()
        {
            SearchScope = null;
            // The "in:"/"for:" options reappear only if the box is empty, because with text typed
            // there is nothing left to prefix.
            FilterOptionsVisibility = (string.IsNullOrWhiteSpace(_textBoxValue)) ? Visibility.Visible : Visibility.Collapsed;

            NotifyChanges();
        }

        private void HandleTypingTimerTimeout(object sender, EventArgs e)
        {
            TimersForms.Timer typingTimer = sender as TimersForms.Timer;
            if (typingTimer == null)
                return;

            FilterSearchBoxItems();

            // Stopping after the pass makes the timer fire once per pause instead of every 400 ms.
            typingTimer.Stop();
        }

        /// <summary>
        /// Runs after the typing pause. It updates visibilities and then reruns the static filter
        /// with fresh counters, and only after that updates the closed text and requests matching
        /// items for the current text.
        /// </summary>
        private void FilterSearchBoxItems()
        {
            TextVisibility = (string.IsNullOrWhiteSpace(_textBoxValue)) ? Visibility.Collapsed : Visibility.Visible;

            if (IsScoped)
            {
                // While scoped, the prefix options stay hidden, since a scope is already chosen.
                FilterOptionsVisibility = Visibility.Collapsed;
            }
            else
            {
                FilterOptionsVisibility = (string.IsNullOrWhiteSpace(_textBoxValue)) ? Visibility.Visible : Visibility.Collapsed;
            }

            // Zeroing must come before the filter is reassigned, because the reassignment triggers
            // the pass that increments these counters.
            _channelCount = 0;
            _channelGroupCount = 0;
            _applicationCount = 0;
            _noMaxResultsCount = false;

            if (StaticSearchBoxListCollectionView != null)
            {
                // Assigning the filter again makes the view re-evaluate every item against the new
                // text.
                StaticSearchBoxListCollectionView.Filter = _groupFilter.Filter;
            }

            SetClosedSearchText();

            SearchCommands.LoadSearchItemsCommand.TryExecute(_textBoxValue);
        }

        /// <summary>
        /// Both options are wired to the same command handler, which writes the lowercased
        /// parameter into the search box.
        /// </summary>
        private void CreateSeacrhScopeFilterItems()
        {
            SearchScopeFilterItemOption inFilter = new SearchScopeFilterItemOption();
            inFilter.CreateIn();
            inFilter.SelectCommand = SetFilterOptionCommand;

            SearchScopeFilterItemOption forFilter = new SearchScopeFilterItemOption();
            forFilter.CreateFor();
            forFilter.SelectCommand = SetFilterOptionCommand;

            FilterInOptions.Add(inFilter);
            FilterInOptions.Add(forFilter);
        }

        #endregion

        #region Static Search Collection Methods

        private void SetStaticFiltering()
        {
            _channelCount = 0;
            _channelGroupCount = 0;
            _applicationCount = 0;
            _noMaxResultsCount = false;

            StaticSearchBoxListCollectionView.IsLiveFiltering = true;

            // The match check is registered before the visibility cap on the group filter.
            _groupFilter.AddFilter(IsListItemMatch);

            _groupFilter.AddFilter(IsItemVisible);

            StaticSearchBoxListCollectionView.Filter = _groupFilter.Filter;
        }

        private void SetStaticSorting()
        {
            StaticSearchBoxListCollectionView.IsLiveSorting = true;
            // Items are ordered by type, then favorites, then recent ones, then alphabetically by
            // text.
            StaticSearchBoxListCollectionView.SortDescriptions.Add(new SortDescription("ItemTypeSort", ListSortDirection.Ascending));
            StaticSearchBoxListCollectionView.SortDescriptions.Add(new SortDescription("Channel.IsFavorite", ListSortDirection.Descending));
            StaticSearchBoxListCollectionView.SortDescriptions.Add(new SortDescription("Channel.IsRecent", ListSortDirection.Descending));
            StaticSearchBoxListCollectionView.SortDescriptions.Add(new SortDescription("Text", ListSortDirection.Ascending));
        }

        private void SetStaticGrouping()
        {
            StaticSearchBoxListCollectionView.IsLiveGrouping = true;
            StaticSearchBoxListCollectionView.GroupDescriptions.Add(new PropertyGroupDescription("ItemType"));
        }

        #endregion

        #region Filtering Methods

        /// <summary>
        /// Decides whether an item matches the typed text, honoring the first in: or for: token.
        /// </summary>
        private bool IsListItemMatch(object item)
        {
            try
            {
                // A stream scope hides every item in the static list.
                if (SearchScope != null && SearchScope.SearchScopeType == SearchScopeType.Stream)
                    return false;

                SearchItem searchItem = item as SearchItem;

                // Splitting on spaces lets a prefix token appear anywhere in the text, such as
                // "news in:sport".
                string[] split = _textBoxValue.Split(' ');

                if (split.Any(x => x.ToLowerInvariant().StartsWith("in:")) && (searchItem.ChannelGroup != null || searchItem.Channel != null))
                {
                    // Only the first in: token counts. Once its prefix is removed, "in:news"
                    // matches any channel or group whose text contains "news", ignoring case.
                    string channelScope = split.FirstOrDefault(x => x.ToLowerInvariant().StartsWith("in:")).Replace("in:", string.Empty);

                    bool isMatch = searchItem.Text.IndexOf(channelScope, StringComparison.OrdinalIgnoreCase) >= 0;
                    _noMaxResultsCount = true;

                    // Other items that carry a channel or group fall through to the plain match
                    // below, which compares them against the whole box text.
                    if (searchItem.ItemType == SearchItemType.Channel || searchItem.ItemType == SearchItemType.ChannelGroup)
                        return isMatch;
                }
                else if (split.Any(x => x.ToLowerInvariant().StartsWith("for:")))
                {
                    // Reached only when the in: branch did not apply. Applications are matched
                    // against the text after the first for: token in the same way.
                    if (searchItem.Application != null)
                    {
                        string applicationScope = split.FirstOrDefault(x => x.ToLowerInvariant().StartsWith("for:")).Replace("for:", string.Empty);

                        bool isMatch = searchItem.Text.IndexOf(applicationScope, StringComparison.OrdinalIgnoreCase) >= 0;
                        _noMaxResultsCount = true;

                        if (searchItem.ItemType == SearchItemType.Application)
                            return isMatch;
                    }
                }

                // Under any scope, stream items are hidden.
                if (IsScoped && searchItem.ItemType == SearchItemType.Stream)
                    return false;

                if (searchItem.ItemType == SearchItemType.Channel)
                {
                    // Channels and channel groups also match on their description. An empty box
                    // gives an IndexOf result of 0, so every item matches when nothing is typed.
                    return searchItem.Text.IndexOf(_textBoxValue, StringComparison.OrdinalIgnoreCase) >= 0
                        || searchItem.Channel.Description.IndexOf(_textBoxValue, StringComparison.OrdinalIgnoreCase) >= 0;
                }
                else if (searchItem.ItemType == SearchItemType.ChannelGroup)
                {
                    return searchItem.Text.IndexOf(_textBoxValue, StringComparison.OrdinalIgnoreCase) >= 0
                        || searchItem.ChannelGroup.Description.IndexOf(_textBoxValue, StringComparison.OrdinalIgnoreCase) >= 0;
                }
                else
                {
                    return searchItem.Text.IndexOf(_textBoxValue, StringComparison.OrdinalIgnoreCase) >= 0;
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and the item counts as no match.
                LOG.Error(ex);
            }

            return false;
        }

        /// <summary>
        /// While unscoped, shows only the first five channels, five channel groups and five
        /// applications that the view passes in, unless _noMaxResultsCount is set. For example,
        /// with seven channels the counter reaches 6 and 7 on the last two, and those two are
        /// hidden.
        /// </summary>
        private bool IsItemVisible(object item)
        {
            bool isVisible = false;

            SearchItem searchItem = item as SearchItem;

            try
            {
                if (!IsScoped)
                {
                    if (searchItem.ItemType == SearchItemType.Channel)
                    {
                        _channelCount++;
                        if (_channelCount <= MAX_RESULT_COUNT || _noMaxResultsCount)
                        {
                            isVisible = true;
                        }
                    }
                    else if (searchItem.ItemType == SearchItemType.ChannelGroup)
                    {
                        _channelGroupCount++;
                        if (_channelGroupCount <= MAX_RESULT_COUNT || _noMaxResultsCount)
                        {
                            isVisible = true;
                        }
                    }
                    else if (searchItem.ItemType == SearchItemType.Application)
                    {
                        _applicationCount++;
                        if (_applicationCount <= MAX_RESULT_COUNT || _noMaxResultsCount)
                        {
                            isVisible = true;
                        }
                    }
                    else
                    {
                        // Item types other than these three are not capped.
                        isVisible = true;
                    }
                }
                else
                {
                    // A scoped search shows every item that reaches this check.
                    isVisible = true;
                }
            }
            catch (Exception ex)
            {
                // On error the item keeps the value isVisible already had, which starts as hidden.
                LOG.Error(ex);
            }

            return isVisible;
        }

        #endregion

        #region Commands 

        public ICommand SetFilterOptionCommand
        {
            // Each read builds a new RelayCommand bound to OnSetFilter, so the two filter options
            // hold separate instances.
            get { return new RelayCommand<string>(OnSetFilter); }
        }
        private void OnSetFilter(string obj)
        {
            // Assigning through the TextBoxValue setter instead of the field restarts the typing
            // timer, so the filter pass runs after the usual pause.
            TextBoxValue = obj.ToLowerInvariant();
        }
        #endregion 
    }
}
