/*
 * Presents a WPF list of item view models for the Revit browser panel and filters it by type,
 * search text and category. Items live in ListItems, which is shown through its default
 * ListCollectionView. That view's filter is a GroupFilter holding three predicates: element type
 * (only in project mode), text search and category. Each predicate also writes IsVisibleResult,
 * IsExpanded and IsSelected on the items it checks, so the element-type and category filter lists
 * must be rebuilt only after the view has been refreshed. Typing into TextSearch restarts a 400 ms
 * timer that reapplies the filters and a 2000 ms timer that raises the static OnSearch event.
 */
using Autodesk.Revit.Attributes;
using AVAIL.UI.Core.Controls;
using AVAIL.UI.Core.Enums;
using AVAIL.UI.Core.ViewModels;
using Avail.RevitPlugin.UI.Controls;
using Avail.RevitPlugin.UI.DataAccess;
using Avail.RevitPlugin.UI.Enums;
using Avail.RevitPlugin.UI.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using Timer = System.Windows.Forms.Timer;
using View = Autodesk.Revit.DB.View;

namespace Avail.RevitPlugin.UI.ViewModels
{
    public class ItemListViewModel : ViewModelBase, IEnumerable<ItemViewModel>
    {
        #region Fields

        /// <summary>
        /// Label of the first element filter, and the secondary header text shown before any search
        /// has run.
        /// </summary>
        private const string RECENTLY_VIEWED = "Recently Viewed";
        /// <summary>
        /// Search text is split on spaces and semicolons, so "wall;-door" gives the two terms
        /// "wall" and "-door".
        /// </summary>
        private static readonly char[] SEPARATORS = { ' ', ';' };
        /// <summary>
        /// Combo box text that FilterByCategory shows while no category filter is selected.
        /// </summary>
        private const string ALL_CATEGORIES = "All Categories";
        /// <summary>
        /// Created on the first non-blank TextSearch. Every change stops and restarts it, so
        /// filtering runs only once typing pauses for 400 ms.
        /// </summary>
        public Timer _typingTimer;
        /// <summary>
        /// Created with the typing timer and restarted the same way, but after 2000 ms it raises
        /// OnSearch instead of filtering.
        /// </summary>
        public Timer _typingAnalyticsTimer;
        private int _currentPage = 1;
        private bool _hasVisibleItems = true;
        private bool _hasViewModes = true;
        private bool _isSearching;
        private bool _isViewingTypes;
        private bool _isExpandAll;
        private bool _canSeeHiddenItems;
        private bool _isViewingInstances;
        private bool _isLargeIconSize;
        private bool _isMenuChecked;
        private bool _isPublisher;
        private bool _isExperimentalEnabled;
        private int _selectedIndex = 0;
        private string _textSearch = string.Empty;
        private string _resultsText = string.Empty;
        private string _parentItemTitle = String.Empty;
        private int _iconSize = 128;
        private BrowserMode _browserMode;
        private TabContentType _tabContentType;
        private RevitFileType _fileType;
        private SelectionOption _selectionOption = SelectionOption.None;

        // Objects to collections
        private INotifyCollectionChanged NotifyCollectionChanged;

        /// <summary>
        /// Holds every item. The constructor registers it for WPF collection synchronization with
        /// _itemsLock.
        /// </summary>
        private ConcurrentObservableCollection<ItemViewModel> _listItems;
        /// <summary>
        /// Holds the loaded items that match viewed entries by UniqueId. BuildRecentItems rebuilds
        /// it.
        /// </summary>
        private ConcurrentObservableCollection<ItemViewModel> _recentListItems;
        /// <summary>
        /// The fixed element-type filters made by InitializeElementFilters, exposed as
        /// TagListItems.
        /// </summary>
        private ConcurrentObservableCollection<ElementFilterViewModel> _elementFilters;
        /// <summary>
        /// One filter per distinct category among the currently visible items, rebuilt by
        /// BuildCategoryFilterList, which drops any earlier selections.
        /// </summary>
        private ConcurrentObservableCollection<CategoryFilterViewModel> _categoryFilters;
        private ItemViewModel _selectedItem;
        private ViewMode _viewMode;
        private IList _selectedListItems;
        private ItemListViewModel _familyTypesViewModel;
        private int _selectedItemsCount = 0;
        /// <summary>
        /// WPF takes this lock whenever it reads _listItems for its bindings, as set up by
        /// EnableCollectionSynchronization in the constructor.
        /// </summary>
        private readonly object _itemsLock = new object();
        private bool _clearSelection;
        private bool _showComboBox;

        #endregion

        #region Collections

        /// <summary>
        /// The default view of ListItems. Initialize sets its filter, sorting and grouping, and
        /// every control bound straight to ListItems shares it.
        /// </summary>
        public ListCollectionView ListCollectionView { get; private set; }

        public ListCollectionView RecentListCollectionView { get; private set; }

        public ListCollectionView ElementFiltersListCollectionView { get; private set; }

        public ListCollectionView CategoryFiltersListCollectionView { get; private set; }
        public ConcurrentObservableCollection<ItemViewModel> ListItems
        {
            get { return _listItems; }
            set { Set(ref _listItems, value, "ListItems"); }
        }

        public ConcurrentObservableCollection<ItemViewModel> RecentListItems
        {
            get { return _recentListItems; }
            set { Set(ref _recentListItems, value, "RecentListItems"); }
        }

        public ConcurrentObservableCollection<ElementFilterViewModel> TagListItems
        {
            get { return _elementFilters; }
            set { Set(ref _elementFilters, value, "TagListItems"); }
        }

        public ConcurrentObservableCollection<CategoryFilterViewModel> CategoryListItems
        {
            get { return _categoryFilters; }
            set { Set(ref _categoryFilters, value, "CategoryListItems"); }
        }

        public ItemViewModel SelectedItem
        {
            get { return _selectedItem; }
            set { Set(ref _selectedItem, value, "SelectedItem"); }
        }

        /// <summary>
        /// Collects the predicates added in Initialize. Its Filter method is assigned to
        /// ListCollectionView.Filter each time the filters are reapplied.
        /// </summary>
        private readonly GroupFilter _groupFilter = new GroupFilter();

        private string _comboBoxText = string.Empty;

        public string ComboBoxText
        {
            get { return _comboBoxText; }
            set { Set(ref _comboBoxText, value, "ComboBoxText"); }
        }

        /// <summary>
        /// In project mode IsListItemFound searches each item's SubItemList.ListItems as well as
        /// the item itself.
        /// </summary>
        public ItemListViewModel SubItemList
        {
            get { return _familyTypesViewModel; }
            set { Set(ref _familyTypesViewModel, value, "SubItemList"); }
        }

        #endregion

        #region UI

        public bool ShowComboBox
        {
            get { return _showComboBox; }
            set { Set(ref _showComboBox, value, "ShowComboBox"); }
        }

        public bool ClearSelection
        {
            get { return _clearSelection; }
            set { Set(ref _clearSelection, value, "ClearSelection"); }
        }

        #endregion

        #region Filter Properties

        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set { Set(ref _selectedIndex, value, "SelectedIndex"); }
        }

        /// <summary>
        /// The getter builds a new list from the IsSelected flags on each read, so it shows the
        /// flags and not the value last assigned.
        /// </summary>
        public IList SelectedListItems
        {
            // need to get only the visible items selected
            get { return ListItems.Where(x => x.IsSelected).ToList(); }
            // The setter counts selected items in ListItems, including hidden ones, and ignores
            // how many items the assigned list holds.
            set
            {
                int count = ListItems.Count(x => x.IsSelected);

                SelectedItemsCount = count;

                Set(ref _selectedListItems, value, "SelectedListItems");
            }
        }

        private bool _showRecentlyViewed = true;

        /// <summary>
        /// Turning it on deselects every other element filter, so only Recently Viewed stays
        /// active. Turning it off deselects only the Recently Viewed filter. Both happen before the
        /// flag is stored.
        /// </summary>
        public bool ShowRecentlyViewed

        {
            get
            {
                return _showRecentlyViewed;
            }
            set
            {
                if (value)
                {
                    foreach (ElementFilterViewModel item in _elementFilters)
                    {
                        if (item.Type != ItemType.RecentlyViewed)
                            item.IsSelected = false;
                    }
                }
                else
                {
                    var recentItem = _elementFilters
                        .Where(x => x.Type == ItemType.RecentlyViewed).FirstOrDefault();
                    if (recentItem != null)
                    {
                        recentItem.IsSelected = false;
                    }
                }

                Set(ref _showRecentlyViewed, value, "ShowRecentlyViewed");
            }
        }


        public int SelectedItemsCount
        {
            get { return _selectedItemsCount; }
            set { Set(ref _selectedItemsCount, value, "SelectedItemsCount"); }
        }

        public delegate void OnSearchHandler(object sender);

        /// <summary>
        /// Static, so every instance raises it to the same subscribers and passes itself as sender.
        /// </summary>
        public static event OnSearchHandler OnSearch;


        public string TextSearch
        {
            get { return _textSearch; }
            set
            {
                // An unchanged value returns early, so a repeated set neither clears the filters
                // nor restarts the timers.
                if (string.Equals(_textSearch, value))
                {
                    return;
                }
 
                Set(ref _textSearch, value, "TextSearch");

                // Blank or whitespace-only text skips the timer. It clears the selections,
                // refreshes the view, then rebuilds the type and category lists from the
                // IsVisibleResult flags the refresh just set. That is why this order is needed.
                if (string.IsNullOrEmpty(_textSearch.Trim()))
                {
                    ClearFilters();
                    RefreshView();
                    SetVisibilityOfElementFilters();
                    BuildCategoryFilterList();
                }
                else
                {
                    // For non-blank text the filter itself runs later, on the timer. The IsBusy
                    // flag set here is cleared by RefreshView's finally block.
                    IsBusy = true;
                    ShowRecentlyViewed = false;
                    if (_typingTimer == null)
                    {
                        _typingTimer = new Timer { Interval = 400 };
                        _typingTimer.Tick += HandleTypingTimerTimeout;
                    }
                    if (_typingAnalyticsTimer == null)
                    {
                        _typingAnalyticsTimer = new Timer { Interval = 2000 };
                        _typingAnalyticsTimer.Tick += HandleAnalyticsTypingTimerTimeout;
                    }

                    // Stop then Start resets each countdown. Keys at 0, 300 and 600 ms filter once
                    // at about 1000 ms and raise OnSearch once at about 2600 ms.
                    _typingAnalyticsTimer.Stop();
                    _typingAnalyticsTimer.Start();
                    _typingTimer.Stop();
                    _typingTimer.Start();
                }
                // Reads the view's count at this moment. After non-blank text the new filter has
                // not run yet, so the count is the one left by the previous filter.
                SecondaryHeaderText = $"{ListCollectionView.Count} results";
            }
        }


        /// <summary>
        /// Stops its own timer after raising OnSearch, so each pause in typing raises the event
        /// once.
        /// </summary>
        void HandleAnalyticsTypingTimerTimeout(object sender, EventArgs e)
        {
            var timer = sender as Timer;
            if (timer == null)
            {
                return;
            }

            OnSearch?.Invoke(this);
            timer.Stop();
        }
        /// <summary>
        /// Stops its own timer after reapplying the filters, so the filter pass runs once per
        /// pause.
        /// </summary>
        void HandleTypingTimerTimeout(object sender, EventArgs e)
        {
            var timer = sender as Timer;
            if (timer == null)
            {
                return;
            }

            OnTextSearchChanged();
            timer.Stop();
        }


        private string _secondaryHeaderText = RECENTLY_VIEWED;

        public string SecondaryHeaderText
        {
            get { return _secondaryHeaderText; }
            set { Set(ref _secondaryHeaderText, value, "SecondaryHeaderText"); }
        }



        public string ResultsText
        {
            get { return _resultsText; }
            set { Set(ref _resultsText, value, "ResultsText"); }
        }

        public bool CanSeeHiddenItems
        {
            get { return _canSeeHiddenItems; }
            set { Set(ref _canSeeHiddenItems, value, "CanSeeHiddenItems");  }
        }

        public bool HasVisibleItems
        {
            get { return _hasVisibleItems; }
            set { Set(ref _hasVisibleItems, value, "HasVisibleItems"); }
        }

        public bool IsSearching
        {
            get { return _isSearching; }
            set { Set(ref _isSearching, value, "IsSearching"); }
        }


        public bool IsViewingTypes
        {
            get { return _isViewingTypes; }
            set { Set(ref _isViewingTypes, value, "IsViewingTypes"); }
        }


        /// <summary>
        /// Recomputed by scanning ListItems on every read.
        /// </summary>
        public bool HasTypeCatalog => ListItems.Any(x => x.ItemType == ItemType.CatalogFamilyType);

        public bool IsExpandAll
        {
            get { return _isExpandAll; }
            set { Set(ref _isExpandAll, value, "IsExpandAll"); }
        }

        public bool HasViewModes
        {
            get { return _hasViewModes; }
            set { Set(ref _hasViewModes, value, "HasViewModes"); }
        }

        public bool IsViewingInstances
        {
            get { return _isViewingInstances; }
            set { Set(ref _isViewingInstances, value, "IsViewingInstances"); }
        }

        public int IconSize
        {
            get { return _iconSize; }
            set { Set(ref _iconSize, value, "IconSize"); }
        }

        public bool IsLargeIconSize
        {
            get { return _isLargeIconSize; }
            set { Set(ref _isLargeIconSize, value, "IsLargeIconSize"); }
        }

        public bool MenuIsChecked
        {
            get { return _isMenuChecked; }
            set { Set(ref _isMenuChecked, value, "MenuIsChecked"); }
        }
        public string ParentItemTitle
        {
            get { return _parentItemTitle; }
            set { Set(ref _parentItemTitle, value, "ParentItemTitle"); }
        }

        public ViewMode ViewMode
        {
            get { return _viewMode; }
            set { Set(ref _viewMode, value, "ViewMode"); }
        }

        public BrowserMode BrowserMode
        {
            get { return _browserMode; }
            set { Set(ref _browserMode, value, "BrowserMode"); }
        }

        public TabContentType TabContentType
        {
            get { return _tabContentType; }
            set { Set(ref _tabContentType, value, "TabContentType"); }
        }

        public RevitFileType FileType
        {
            get { return _fileType; }
            set { Set(ref _fileType, value, "FileType"); }
        }

        public SelectionOption SelectionOption
        {
            get { return _selectionOption; }
            set { Set(ref _selectionOption, value, "SelectionOption"); }
        }

        public int CurrentPage
        {
            get { return _currentPage; }
            set { Set(ref _currentPage, value, "CurrentPage"); }
        }

        /// <summary>
        /// Computed on every read. OnNotifyCollectionChanged raises its change notification
        /// whenever the view reports a collection change.
        /// </summary>
        public bool HasItems => ListItems.Count > 0;

        public bool IsPublisher
        {
            get { return _isPublisher; }
            private set { Set(ref _isPublisher, value, "IsPublisher"); }
        }

        public bool IsExperimentalEnabled
        {
            get { return _isExperimentalEnabled; }
            set { Set(ref _isExperimentalEnabled, value, "IsExperimentalEnabled"); }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// The mode arguments are stored before Initialize because the sorting, grouping and filter
        /// setup all branch on _browserMode. TabContentType is still at its default when
        /// SetDefaultSorting reads it here.
        /// </summary>
        public ItemListViewModel(
            BrowserMode browserMode = BrowserMode.ContentMode,
            RevitFileType fileType = RevitFileType.Project,
            bool isPublisher = false)
        {
            _browserMode = browserMode;
            _fileType = fileType;
            this._isPublisher = isPublisher;

            // Initialize Collections

            _listItems = new ConcurrentObservableCollection<ItemViewModel>();
            _recentListItems = new ConcurrentObservableCollection<ItemViewModel>();
            _elementFilters = new ConcurrentObservableCollection<ElementFilterViewModel>();
            _categoryFilters = new ConcurrentObservableCollection<CategoryFilterViewModel>();

            // Only the main item collection gets synchronization. The recent, tag and category
            // collections are not registered.
            BindingOperations.EnableCollectionSynchronization(_listItems, _itemsLock);

            SelectedItemsCount = 0;

            Initialize();
        }

        #endregion

        #region Collection initialize

        /// <summary>
        /// Unregisters first so that calling it again does not attach the collection handler twice.
        /// The type predicate is added only in project mode, so content mode filters by text and
        /// category alone.
        /// </summary>
        private void Initialize()
        {
            UnregisterEvents();

            // Collections
            ListCollectionView = (ListCollectionView)CollectionViewSource.GetDefaultView(ListItems);
            ElementFiltersListCollectionView = (ListCollectionView)CollectionViewSource.GetDefaultView(TagListItems);
            CategoryFiltersListCollectionView = (ListCollectionView)CollectionViewSource.GetDefaultView(CategoryListItems);

            RecentListCollectionView = (ListCollectionView)CollectionViewSource.GetDefaultView(RecentListItems);



            // Sets the backing fields directly to avoid setter side effects. The TextSearch setter
            // would clear filters and start timers, and the ShowRecentlyViewed setter walks
            // _elementFilters, which is still empty here.
            _isSearching = false;

            _textSearch = string.Empty;

            _showRecentlyViewed = true;

            SetDefaultFiltering();

            SetDefaultSorting();

            SetDefaultGrouping();

            Predicate<object> itemFilterFunc = IsListItemFound;

            Predicate<object> typeFilterFunc = FilterByElementType;

            Predicate<object> categoryFilterFunc = FilterByCategory;

            if (_browserMode == BrowserMode.ProjectMode)
            {
                _groupFilter.AddFilter(typeFilterFunc);
            }

            _groupFilter.AddFilter(itemFilterFunc);

            _groupFilter.AddFilter(categoryFilterFunc);

            // The element filters must exist before ProcessTextSearchFilter, which reads their
            // selection and sets their visibility.
            InitializeElementFilters();

            ProcessTextSearchFilter();

            // Attaches to the view created above. It runs last, so the setup steps do not raise
            // HasItems notifications.
            RegisterEvents();
        }


        /// <summary>
        /// With live filtering on ItemTitle, the view rechecks an item's filter when that item
        /// reports an ItemTitle change.
        /// </summary>
        void SetDefaultFiltering()
        {
            ListCollectionView.IsLiveFiltering = true;

            ListCollectionView.LiveFilteringProperties.Add("ItemTitle");
        }

        /// <summary>
        /// In content mode the Family tab uses a custom comparer and every other tab sorts by
        /// Category, then ItemTitle. Project mode sorts items by title and also sorts both filter
        /// lists. Those lists are unsorted in content mode.
        /// </summary>
        private void SetDefaultSorting()
        {

            ListCollectionView.IsLiveSorting = true;
            if (_browserMode == BrowserMode.ContentMode)
            {
                if (_tabContentType == TabContentType.Family)
                {
                    ListCollectionView.CustomSort = new ItemCategoryAndTitleComparer();
                }
                else
                {
                    ListCollectionView.SortDescriptions.Add(new SortDescription("Category", ListSortDirection.Ascending));
                    ListCollectionView.SortDescriptions.Add(new SortDescription("ItemTitle", ListSortDirection.Ascending));
                }
            }
            else
            {
                ListCollectionView.SortDescriptions.Add(new SortDescription("ItemTitle", ListSortDirection.Ascending));

                // tags
                ElementFiltersListCollectionView.IsLiveSorting = true;

                // The Sort value of each element filter decides the order of the filter buttons.
                ElementFiltersListCollectionView.SortDescriptions.Add(new SortDescription("Sort", ListSortDirection.Ascending));

                // categories
                CategoryFiltersListCollectionView.IsLiveSorting = true;

                // Selected categories sort first, then by name. Live sorting lets a category move
                // up as soon as it is selected.
                CategoryFiltersListCollectionView.SortDescriptions.Add(new SortDescription("IsSelected", ListSortDirection.Descending));
                CategoryFiltersListCollectionView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
            }


        }



        /// <summary>
        /// Set the grouping in code
        /// </summary>
        private void SetDefaultGrouping()
        {
            // Items are grouped by Category only in content mode.
            if (_browserMode == BrowserMode.ContentMode)
            {
                ListCollectionView.IsLiveGrouping = true;
                ListCollectionView.GroupDescriptions.Add(new PropertyGroupDescription("Category"));
            }
        }



        private void RegisterEvents()
        {
            NotifyCollectionChanged = ListCollectionView;
            NotifyCollectionChanged.CollectionChanged += OnNotifyCollectionChanged;
        }

        private void UnregisterEvents()
        {
            if (NotifyCollectionChanged != null)
            {
                NotifyCollectionChanged.CollectionChanged -= OnNotifyCollectionChanged;
                NotifyCollectionChanged = null;
            }
        }

        #endregion

        #region Collection filters

        /// <summary>
        /// A category repeated across items gives one filter; for example visible categories Walls,
        /// Doors, Walls give two filters. Clearing first means any category selection is lost on
        /// each rebuild.
        /// </summary>
        public void BuildCategoryFilterList()
        {
            _categoryFilters.Clear();

            var filteredCategories = ListItems
                .Where(x => x.IsVisibleResult)
                .Select(x => x.Category)
                .ToList();

            var distinctCategories = filteredCategories.Distinct();

            foreach (string category in distinctCategories)
            {
                _categoryFilters.Add(new CategoryFilterViewModel(category));
            }

            // GetDefaultView returns the same view for the same collection instance, so this keeps
            // the sort descriptions set in SetDefaultSorting.
            CategoryFiltersListCollectionView = (ListCollectionView)CollectionViewSource.GetDefaultView(CategoryListItems);
        }

        /// <summary>
        /// Refreshes all three views. Any exception from them is discarded, with nothing logged.
        /// </summary>
        public void RefreshFilters()
        {
            try
            {
                ListCollectionView.Refresh();
                ElementFiltersListCollectionView.Refresh();
                CategoryFiltersListCollectionView.Refresh();
            }
            catch
            {

            }
         
        }

        /// <summary>
        /// Keeps only viewed entries with a non-empty UniqueId that matches a loaded item. The hash
        /// set, which compares by element id, lets an item viewed several times appear once.
        /// </summary>
        public void BuildRecentItems(IEnumerable<ViewEntry> items)
        {
            _recentListItems.Clear();

            HashSet<ItemViewModel> viewModels = new HashSet<ItemViewModel>(new ItemViewModel.ItemViewModelElementIdComparer());

            foreach (ViewEntry item in items)
            {
                // A linear scan of _listItems for each entry, so the cost grows with entries times
                // items.
                ItemViewModel existingItem = _listItems.FirstOrDefault(x =>
                    !string.IsNullOrEmpty(item.UniqueId) && item.UniqueId == x.UniqueId);

                if (existingItem != null)
                    viewModels.Add(existingItem);

            }

            foreach (ItemViewModel item in viewModels)
            {
                _recentListItems.Add(item);
            }

            RecentListCollectionView = (ListCollectionView)CollectionViewSource.GetDefaultView(RecentListItems);
        }

        /// <summary>
        /// Builds the ten filters afresh. Recently Viewed starts selected, and the Views filter
        /// covers both DraftingView and View items.
        /// </summary>
        public void InitializeElementFilters()
        {
            _elementFilters.Clear();


            var recentlyViewed = new ElementFilterViewModel(RECENTLY_VIEWED, ItemType.RecentlyViewed, 0, new List<ItemType> { ItemType.RecentlyViewed }) { IsSelected = true };

            _elementFilters.Add(recentlyViewed);

            var sheetsFilter = new ElementFilterViewModel("Sheets", ItemType.Sheet, 1, new List<ItemType> { ItemType.Sheet });
            _elementFilters.Add(sheetsFilter);

            var viewsFilter = new ElementFilterViewModel("Views", ItemType.View, 2, new List<ItemType> { ItemType.DraftingView, ItemType.View });
            _elementFilters.Add(viewsFilter);

            var legendsFilter = new ElementFilterViewModel("Legends", ItemType.Legend, 3, new List<ItemType> { ItemType.Legend });
            _elementFilters.Add(legendsFilter);

            var schedulesFilter = new ElementFilterViewModel("Schedules", ItemType.Schedule, 4, new List<ItemType> { ItemType.Schedule });
            _elementFilters.Add(schedulesFilter);

            var familyFilter = new ElementFilterViewModel("Families", ItemType.Family, 5, new List<ItemType> { ItemType.Family});
            _elementFilters.Add(familyFilter);


            var systemFamilyFilter = new ElementFilterViewModel("System Families", ItemType.SystemFamily, 6, new List<ItemType> { ItemType.SystemFamily });
            _elementFilters.Add(systemFamilyFilter);

            var groupFilter = new ElementFilterViewModel("Groups", ItemType.Group, 7, new List<ItemType> { ItemType.Group });
            _elementFilters.Add(groupFilter);

            var assemblyFilter = new ElementFilterViewModel("Assemblies", ItemType.Assembly, 8, new List<ItemType> { ItemType.Assembly });
            _elementFilters.Add(assemblyFilter);

            var linksFilter = new ElementFilterViewModel("Links", ItemType.Links, 9, new List<ItemType> { ItemType.Links });
            _elementFilters.Add(linksFilter);



            ElementFiltersListCollectionView = (ListCollectionView)CollectionViewSource.GetDefaultView(TagListItems);
        }

        /// <summary>
        /// Shows a type filter only if some visible item has its type. Recently Viewed is shown
        /// only while the search is blank. It reads IsVisibleResult, so call it after a view
        /// refresh.
        /// </summary>
        public void SetVisibilityOfElementFilters(bool selectRecent = false)
        {
            var visibleItems = ListItems.Where(x => x.IsVisibleResult);

            var recentlyViewedFilter = _elementFilters.FirstOrDefault(x => x.Type == ItemType.RecentlyViewed);
            recentlyViewedFilter.IsVisible = string.IsNullOrWhiteSpace(TextSearch) ? true : false;
            // The default argument deselects Recently Viewed, so a plain call leaves recent mode.
            recentlyViewedFilter.IsSelected = selectRecent;

            var sheetsFilter = _elementFilters.FirstOrDefault(x => x.Type == ItemType.Sheet);
            sheetsFilter.IsVisible = visibleItems.Any(x => x.ItemType == ItemType.Sheet);

            var viewsFilter = _elementFilters.FirstOrDefault(x => x.Type == ItemType.View);
            viewsFilter.IsVisible = visibleItems.Any(x => x.ItemType == ItemType.DraftingView || x.ItemType == ItemType.View);

            var legendsFilter = _elementFilters.FirstOrDefault(x => x.Type == ItemType.Legend);
            legendsFilter.IsVisible = visibleItems.Any(x => x.ItemType == ItemType.Legend);

            var schedulesFilter = _elementFilters.FirstOrDefault(x => x.Type == ItemType.Schedule);
            schedulesFilter.IsVisible = visibleItems.Any(x => x.ItemType == ItemType.Schedule);

            var familyFilter = _elementFilters.FirstOrDefault(x => x.Type == ItemType.Family);
            familyFilter.IsVisible = visibleItems.Any(x => x.ItemType == ItemType.Family);

            var systemFamilyFilter = _elementFilters.FirstOrDefault(x => x.Type == ItemType.SystemFamily);
            systemFamilyFilter.IsVisible = visibleItems.Any(x => x.ItemType == ItemType.SystemFamily);


            var groupFilter = _elementFilters.FirstOrDefault(x => x.Type == ItemType.Group);
            groupFilter.IsVisible = visibleItems.Any(x => x.ItemType == ItemType.Group);

            var assemblyFilter = _elementFilters.FirstOrDefault(x => x.Type == ItemType.Assembly);
            assemblyFilter.IsVisible = visibleItems.Any(x => x.ItemType == ItemType.Assembly);

            var linksFilter = _elementFilters.FirstOrDefault(x => x.Type == ItemType.Links);
            linksFilter.IsVisible = visibleItems.Any(x => x.ItemType == ItemType.Links);

        }

        /// <summary>
        /// With a blank search every item counts, not just the visible ones. A filter that becomes
        /// hidden is also deselected; for example, Sheets selected while the search leaves no
        /// sheets ends up hidden and deselected.
        /// </summary>
        public void RefreshElementFilters()
        {

            // if there is a text filter on, then refresh the types to show what is visible


            var visibleItems = (string.IsNullOrWhiteSpace(TextSearch) ? ListItems : ListItems.Where(x => x.IsVisibleResult));

            var recentlyViewedFilter = _elementFilters.FirstOrDefault(x => x.Type == ItemType.RecentlyViewed);
            recentlyViewedFilter.IsVisible = string.IsNullOrWhiteSpace(TextSearch) ? true : false;


            var sheetsFilter = _elementFilters.FirstOrDefault(x => x.Type == ItemType.Sheet);
            sheetsFilter.IsVisible = visibleItems.Any(x => x.ItemType == ItemType.Sheet);
            // A hidden filter cannot stay selected; a visible one keeps its current selection.
            sheetsFilter.IsSelected = sheetsFilter.IsVisible && sheetsFilter.IsSelected;

            var viewsFilter = _elementFilters.FirstOrDefault(x => x.Type == ItemType.View);
            viewsFilter.IsVisible = visibleItems.Any(x => x.ItemType == ItemType.DraftingView || x.ItemType == ItemType.View);
            viewsFilter.IsSelected = viewsFilter.IsVisible && viewsFilter.IsSelected;


            var legendsFilter = _elementFilters.FirstOrDefault(x => x.Type == ItemType.Legend);
            legendsFilter.IsVisible = visibleItems.Any(x => x.ItemType == ItemType.Legend);
            legendsFilter.IsSelected = legendsFilter.IsVisible && legendsFilter.IsSelected;


            var schedulesFilter = _elementFilters.FirstOrDefault(x => x.Type == ItemType.Schedule);
            schedulesFilter.IsVisible = visibleItems.Any(x => x.ItemType == ItemType.Schedule);
            schedulesFilter.IsSelected = schedulesFilter.IsVisible && schedulesFilter.IsSelected;

            var familyFilter = _elementFilters.FirstOrDefault(x => x.Type == ItemType.Family);
            familyFilter.IsVisible = visibleItems.Any(x => x.ItemType == ItemType.Family);
            familyFilter.IsSelected = familyFilter.IsVisible && familyFilter.IsSelected;

            var systemFamilyFilter = _elementFilters.FirstOrDefault(x => x.Type == ItemType.SystemFamily);
            systemFamilyFilter.IsVisible = visibleItems.Any(x => x.ItemType == ItemType.SystemFamily);
            systemFamilyFilter.IsSelected = systemFamilyFilter.IsVisible && systemFamilyFilter.IsSelected;

            var groupFilter = _elementFilters.FirstOrDefault(x => x.Type == ItemType.Group);
            groupFilter.IsVisible = visibleItems.Any(x => x.ItemType == ItemType.Group);
            groupFilter.IsSelected = groupFilter.IsVisible && groupFilter.IsSelected;

            var assemblyFilter = _elementFilters.FirstOrDefault(x => x.Type == ItemType.Assembly);
            assemblyFilter.IsVisible = visibleItems.Any(x => x.ItemType == ItemType.Assembly);
            assemblyFilter.IsSelected = assemblyFilter.IsVisible && assemblyFilter.IsSelected;

            var linksFilter = _elementFilters.FirstOrDefault(x => x.Type == ItemType.Links);
            linksFilter.IsVisible = visibleItems.Any(x => x.ItemType == ItemType.Links);
            linksFilter.IsSelected = linksFilter.IsVisible && linksFilter.IsSelected;


            // for the categories, construct a list based on the filters
            BuildCategoryFilterList();
            // Rebuilds the categories before refreshing, so the category view already holds the
            // new list when it refreshes.
            RefreshFilters();

        }

        /// <summary>
        /// Deselects every category and element filter, including Recently Viewed. It does not
        /// refresh any view.
        /// </summary>
        public void ClearFilters()
        {
            foreach (var item in _categoryFilters)
            {
                item.IsSelected = false;
            }

            foreach (var item in _elementFilters)
            {
                item.IsSelected = false;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Refreshes the listview's underlying CollectionView
        /// </summary>
        public void RefreshView()
        {
            // IsBusy is cleared in finally even when the refresh throws. This also ends the busy
            // state set by the TextSearch setter.
            try
            {
                IsBusy = true;

                ListCollectionView.Refresh();
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Empties the collection
        /// </summary>
        public void Clear()
        {
            ListItems.Clear();
        }

        public void Add(ItemViewModel item)
        {
            ListItems.Add(item);
        }

        public bool Remove(ItemViewModel item)
        {
            return ListItems.Remove(item);
        }

        public bool Contains(ItemViewModel item)
        {
            return ListItems.Contains(item);
        }

        /// <summary>
        /// Returns a snapshot list, so later changes to ListItems do not affect it.
        /// </summary>
        public List<ItemViewModel> ToList(Func<ItemViewModel, bool> predicate)
        {
            return ListItems.Where(predicate).ToList();
        }

        public IEnumerator<ItemViewModel> GetEnumerator()
        {
            return ListItems.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Clears every flag first. Assigning the empty list then makes the setter count zero
        /// selected items.
        /// </summary>
        public void UnselectAll()
        {
            foreach (ItemViewModel item in ListItems)
            {
                item.IsSelected = false;
            }
            SelectedListItems = new List<ItemViewModel>();
            NotifyChanges();
        }

        /// <summary>
        /// Only visible items that are not NonEditable are selected. The setter counts every
        /// selected item in ListItems, so 3 selectable items plus 1 hidden item already selected
        /// gives a SelectedItemsCount of 4.
        /// </summary>
        public void SelectAll()
        {
            var selectableItems = ListItems.Where(x =>
                x.ItemStatus != ItemStatus.NonEditable && x.IsVisibleResult);

            foreach (ItemViewModel item in selectableItems)
            {
                item.IsSelected = true;
            }

            SelectedListItems = new List<ItemViewModel>(selectableItems);
            NotifyChanges();
        }

        /// <summary>
        /// Bound to the view's CollectionChanged, so adds, removes and refilters all update
        /// HasItems.
        /// </summary>
        protected void OnNotifyCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            NotifyPropertyChanged(nameof(HasItems));

        }

        /// <summary>
        /// After a type filter changes: reapply the filters, leave recent mode, refresh, then
        /// rebuild the categories from the newly visible items. The rebuild clears any category
        /// selection.
        /// </summary>
        public void OnElementFilterSelected()
        {
            try
            {
                ListCollectionView.Filter = _groupFilter.Filter;

                ShowRecentlyViewed = false;

                RefreshView();

                BuildCategoryFilterList();
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
        }

        /// <summary>
        /// Deselects categories without refreshing; a later filter pass applies the change.
        /// </summary>
        public void ClearCategoryFilters()
        {
            try
            {
                foreach (var item in _categoryFilters)
                {
                    item.IsSelected = false;
                }
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
        }

        /// <summary>
        /// Unlike OnElementFilterSelected, it does not rebuild the category list, so the user's
        /// category selections survive the refresh.
        /// </summary>
        public void OnCategoryFilterSelected()
        {
            try
            {
                ListCollectionView.Filter = _groupFilter.Filter;

                RefreshView();
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
        }

        /// <summary>
        /// Perform a new search
        /// </summary>
        private void OnTextSearchChanged()
        {
            try
            {
                ProcessTextSearchFilter();
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
        }

        /// <summary>
        /// With no type filter selected other than Recently Viewed, every item passes and is
        /// collapsed and deselected on each pass. Otherwise an item passes if any selected filter
        /// lists its ItemType. If an exception is logged, the item is excluded.
        /// </summary>
        private bool FilterByElementType(object o)
        {
            bool hasMatch = false;

            try
            {
                ItemViewModel listItem = o as ItemViewModel;

                // if no filters are selected, then show the element
                if (!_elementFilters.Any(x => x.IsSelected && x.Type != ItemType.RecentlyViewed))
                {
                    // we must assign itemsourcevisible here
                    listItem.IsVisibleResult = true;

                    listItem.IsExpanded = false;

                    listItem.IsSelected = false;

                    hasMatch = true;
                }
                else
                {

                    hasMatch = _elementFilters
                        .Any(x => x.IsSelected && x.Types.Contains(listItem.ItemType));

                    listItem.IsVisibleResult = hasMatch;

                }


            }
            catch (Exception e)
            {
                LOG.Error(e);
            }

            return hasMatch;

        }


        /// <summary>
        /// Sets the combo box text, for example one selection shows its name and three show "3
        /// items selected".
        /// </summary>
        private void SetCategoryComboBoxInformation(List<CategoryFilterViewModel> selectedItems)
        {
            ClearSelection = true;
            ComboBoxText = selectedItems.Count == 1 ?
                selectedItems[0].Name.ToString() :
                $"{selectedItems.Count} items selected";
        }

        /// <summary>
        /// Runs once per item, so the combo box text is reset on every pass. With no category
        /// selected every item passes. Otherwise matching is a case-insensitive substring test, so
        /// "Door" matches both "Doors" and "Door Tags".
        /// </summary>
        private bool FilterByCategory(object o)
        {
            bool hasMatch = false;
            try
            {
                ItemViewModel listItem = o as ItemViewModel;

                var selectedItems = _categoryFilters.Where(x => x.IsSelected).ToList();

                if (!selectedItems.Any())
                {
                    ComboBoxText = ALL_CATEGORIES;
                    ClearSelection = false;
                    listItem.IsVisibleResult = true;

                    listItem.IsExpanded = false;

                    return true;
                }
                else
                {
                    SetCategoryComboBoxInformation(selectedItems);
                }


                hasMatch = _categoryFilters
                    .Any(x => x.IsSelected && listItem.Category.IndexOf(x.Name, StringComparison.CurrentCultureIgnoreCase) >= 0);

                listItem.IsVisibleResult = hasMatch;


            }
            catch (Exception e)
            {
                LOG.Error(e);
            }

            return hasMatch;
        }

        /// <summary>
        /// Every term must match for an item to pass. A term with a leading '-' passes only when
        /// the title and category both lack it. With "wall -curtain", "Basic Wall" passes, but
        /// "Curtain Wall" fails on "-curtain" and the loop stops.
        /// </summary>
        private bool IsListItemFound(object o)
        {

            bool hasMatch = false;

            try
            {
                ItemViewModel listItem = o as ItemViewModel;

                // determine if we are searching
                IsSearching = string.IsNullOrWhiteSpace(TextSearch) ? false : true;

                // if there is nothing set that we are searching for, then return true
                if (!IsSearching)
                {
                    listItem.IsVisibleResult = true;

                    // In project mode a blank search collapses and deselects each item and its
                    // children, so the tree goes back to its starting state.
                    if (BrowserMode == BrowserMode.ProjectMode)
                    {
                        // Collapse all items + types which are currently visible
                        listItem.IsExpanded = false;

                        // Unselect all items + types to orientate user in hierarchy tree
                        listItem.IsSelected = false;

                        foreach (var item in listItem.Children)
                        {
                            item.IsSelected = false;
                        }

                    }


                    return true;
                }


                string[] filters = TextSearch.Split(SEPARATORS, StringSplitOptions.RemoveEmptyEntries);
                foreach (string word in filters)
                {
                    // TrimStart removes every leading dash, so "--x" searches for "x" and still
                    // counts as negated.
                    string originalWord = word.TrimStart('-');

                    if (listItem.ItemTitle.IndexOf(originalWord, StringComparison.CurrentCultureIgnoreCase) != -1 ||
                        listItem.Category.IndexOf(originalWord, StringComparison.CurrentCultureIgnoreCase) != -1)
                    {
                        hasMatch = word.StartsWith("-") == false;
                    }
                    else
                    {
                        hasMatch = word.StartsWith("-");
                    }

                    // search any child items
                    if (_browserMode == BrowserMode.ProjectMode)
                    {
                        // search through the families
                        foreach (var subItem in listItem.SubItemList.ListItems)
                        {
                            // Runs on this instance with the full search text. It sets the sub
                            // item's IsVisibleResult and, in project mode, also descends into that
                            // sub item's SubItemList.
                            bool match = IsListItemFound(subItem);

                            if (match && !hasMatch)
                            {
                                // A matching child rescues a parent that failed this term and
                                // expands the parent so the match shows.
                                hasMatch = match;

                                listItem.IsExpanded = hasMatch; 
                            }
                        }
                    }

                    if (hasMatch == false)
                    {
                        break;
                    }
                }

                // Selected items stay visible even when they no longer match.
                if (hasMatch == false && listItem.IsSelected)
                {
                    hasMatch = true;
                }

                listItem.IsVisibleResult = hasMatch;


            }
            catch (Exception e)
            {
                LOG.Error(e);
            }

            return hasMatch;
        }

        /// <summary>
        /// Apply the filters selected by the user
        /// </summary>
        private void ProcessTextSearchFilter()
        {
            // Reapplies the group filter and refreshes. The type filter list is reshown only while
            // no type filter is selected, so the user's choice is not hidden. Categories are
            // rebuilt only while none is selected, because a rebuild clears selections.
            try
            {
                ListCollectionView.Filter = _groupFilter.Filter;

                RefreshView();

                if (!_elementFilters.Any(x => x.IsSelected && x.Type != ItemType.RecentlyViewed))
                    SetVisibilityOfElementFilters();


                if (!_categoryFilters.Any(x => x.IsSelected))
                {
                    BuildCategoryFilterList();
                }
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
        }

        #endregion
    }
}
