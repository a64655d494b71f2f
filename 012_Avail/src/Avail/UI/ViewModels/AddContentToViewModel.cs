/*
 * Backs a picker that lists channels or palettes as a destination for content. Callers set the
 * mode and the current channel, load Channels or Palettes, and then call one of the BuildListItems
 * methods to fill ListItems, which the UI sees through ListItemsCollectionView. Each change to
 * SearchText restarts a 400 ms timer. When typing pauses, the timer applies a filter to that view
 * which keeps only items whose name contains every search term. ListItems itself keeps every
 * entry.
 */
using AVAIL.Infrastructure.Interfaces;
using AVAIL.Infrastructure.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Forms;

namespace Avail.UI.ViewModels
{
    /// <summary>
    /// Marks whether the picker and each list entry refer to channels or palettes. Channel is the
    /// default value.
    /// </summary>
    public enum AddToType { Channel, Palette }
    public class AddContentToViewModel : ViewModelBase
    {
        private AddToType _modeType;
        private IChannel _currentChannel;
        private string _searchText;
        /// <summary>
        /// A Windows Forms timer, created on the first SearchText change and reused after that. Its
        /// Tick is delivered through the UI thread's message loop, so the filter runs on the UI
        /// thread.
        /// </summary>
        public Timer _typingTimer;
        private ObservableCollection<AddContentToItemViewModel> _listItems;
        private AddContentToItemViewModel _destination;
        private bool _isMove;
        private string _createNewButtonText;

        #region Properties

        public List<IChannel> Channels { get; set; }
        public List<Palette> Palettes { get; set; }
        public ObservableCollection<AddContentToItemViewModel> ListItems
        {
            get { return _listItems; }
            set { Set(ref _listItems, value); }
        }

        public AddToType ModeType
        {
            get { return _modeType; }
            set { Set(ref _modeType, value); }
        }

        public IChannel CurrentChannel
        {
            get { return _currentChannel; }
            set { Set(ref _currentChannel, value); }
        }

        public string CreateNewButtonText
        {
            get { return _createNewButtonText; }
            set { Set(ref _createNewButtonText, value); }
        }

        private const string NEW_CHANNEL = "+ New Channel";
        private const string NEW_PALETTE = "+ New Palette";

        public string SearchText
        {
            get { return _searchText; }
            set
            {
                // Assigning the same text again, as a binding may do, neither raises a
                // notification nor restarts the search delay.
                if (string.Equals(_searchText, value))
                    return;

                Set(ref _searchText, value);
                if (_typingTimer == null)
                {
                    _typingTimer = new Timer { Interval = 400 };
                    _typingTimer.Tick += HandleTypingTimerTimeout;
                }

                // Stop followed by Start restarts the 400 ms countdown. If "r", "e" and "d" are
                // typed 100 ms apart, the filter runs once, about 400 ms after "d".
                _typingTimer.Stop();
                _typingTimer.Start();
            }
        }

        public bool CanMoveContent { get; set; }
        /// <summary>
        /// Recomputed from CanMoveContent on every read. SetMode is where CanMoveContent is
        /// assigned.
        /// </summary>
        public Visibility CanMoveContentVisibilty
        {
            get
            {
                return CanMoveContent ?
                    Visibility.Visible :
                    Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The filter is set on this view and not on the collection, so ListItems keeps all entries
        /// while the bound view shows only the matches.
        /// </summary>
        public ListCollectionView ListItemsCollectionView { get; private set; }

        public AddContentToItemViewModel Destination
        {
            get
            {
                return _destination;
            }
            set
            {
                Set(ref _destination, value);
            }
        }

        public bool IsMove
        {
            get
            {
                return _isMove;
            }
            set
            {
                Set(ref _isMove, value);
            }
        }

        private const string ADD_TO_CHANNEL = "Add to Channel";
        private const string ADD_TO_PALETTE = "Add to Palette";

        private SimpleCreateViewModel _createModel;
        public SimpleCreateViewModel CreateModel
        {
            get
            {
                return _createModel;
            }
            set
            {
                Set(ref _createModel, value);
            }
        }

        private bool _showCreate;
        public bool ShowCreate
        {
            get
            {
                return _showCreate;
            }
            set
            {
                Set(ref _showCreate, value);
            }
        }


        private string _title;
        public string Title { get { return _title; } set { Set(ref _title, value); } }

        #endregion

        #region Constructors 

        public AddContentToViewModel()
        {
            Channels = new List<IChannel>();
            Palettes = new List<Palette>();
            ListItems = new ObservableCollection<AddContentToItemViewModel>();
            // For an ObservableCollection the default view is a ListCollectionView, which is why
            // the cast holds. If ListItems is later replaced through its setter, this view still
            // points at the original collection.
            ListItemsCollectionView = (ListCollectionView)CollectionViewSource.GetDefaultView(ListItems);
            CreateModel = new SimpleCreateViewModel();
        }

        #endregion

        #region Methods

        public void SetMode(AddToType mode, bool canMoveContent)
        {
            ModeType = mode;
            CanMoveContent = canMoveContent;
        }

        public void SetCurrentChannel(IChannel channel)
        {
            CurrentChannel = channel;
        }

        /// <summary>
        /// CurrentChannel must be set first, because each channel's Id is compared with it. Only
        /// subscribed channels other than the current one are kept. Given A (current), B
        /// (subscribed) and C (not subscribed), only B is kept. ListItems is not updated until
        /// BuildListItemsWithChannels runs.
        /// </summary>
        public void SetChannels(IEnumerable<IChannel> channels)
        {
            Channels.Clear();
            foreach (var channel in channels)
            {
                if (channel.Id != CurrentChannel.Id &&
                    channel.IsSubscribed)
                    Channels.Add(channel);
            }
        }

        /// <summary>
        /// Refills the existing list instance instead of replacing it. ListItems is not rebuilt
        /// until BuildListItemsWithPalettes is called.
        /// </summary>
        public void SetPalettes(List<Palette> palettes)
        {
            Palettes.Clear();
            foreach (var palette in palettes)
            {
                Palettes.Add(palette);
            }
        }

        /// <summary>
        /// Updates only the source list. AddNewListItem is the method that adds a visible entry.
        /// </summary>
        public void AddPalette(Palette palette)
        {
            Palettes.Add(palette);
        }

        /// <summary>
        /// Appends an entry straight to ListItems, leaving Palettes unchanged, and returns the
        /// entry so the caller can work with it.
        /// </summary>
        public AddContentToItemViewModel AddNewListItem(Palette palette)
        {
            var p = new AddContentToItemViewModel(palette);
            ListItems.Add(p);
            NotifyPropertyChanged(nameof(ListItems));
            return p;
        }

        public AddContentToItemViewModel AddNewListItem(IChannel channel)
        {
            var c = new AddContentToItemViewModel(channel);
            ListItems.Add(c);
            NotifyPropertyChanged(nameof(ListItems));
            return c;
        }

        /// <summary>
        /// Replaces every entry with one per palette, in list order, and switches the create button
        /// text and the title to palette wording.
        /// </summary>
        public void BuildListItemsWithPalettes()
        {
            ListItems.Clear();
            foreach (var palette in Palettes)
            {
                var p = new AddContentToItemViewModel(palette);
                ListItems.Add(p);
            }
            CreateNewButtonText = NEW_PALETTE;
            Title = ADD_TO_PALETTE;
            NotifyPropertyChanged(nameof(ListItems));
        }

        /// <summary>
        /// The channel counterpart of the palette build. It uses the already filtered Channels
        /// list, so the current channel and unsubscribed channels never appear.
        /// </summary>
        public void BuildListItemsWithChannels()
        {
            ListItems.Clear();
            foreach (var channel in Channels)
            {
                var c = new AddContentToItemViewModel(channel);
                ListItems.Add(c);
            }
            CreateNewButtonText = NEW_CHANNEL;
            Title = ADD_TO_CHANNEL;
            NotifyPropertyChanged(nameof(ListItems));
        }

        public void ClearCreateModel()
        {
            CreateModel.Clear();
        }
        #endregion
        #region Helper Methods

        /// <summary>
        /// The timer is stopped after filtering, so each pause in typing triggers exactly one
        /// filter pass.
        /// </summary>
        private void HandleTypingTimerTimeout(object sender, EventArgs e)
        {
            var timer = sender as System.Windows.Forms.Timer;
            if (timer != null)
            {
                ProcessSearchFilter();
                timer.Stop();
            }
        }

        /// <summary>
        /// Setting Filter and then calling Refresh makes the view re-evaluate every item against
        /// the current SearchText. Any failure is logged, and the view keeps its previous state.
        /// </summary>
        private void ProcessSearchFilter()
        {
            try
            {
                ListItemsCollectionView.Filter = new Predicate<object>(SearchTextListFilter);
                ListItemsCollectionView.Refresh();
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
        }

        /// <summary>
        /// Both spaces and semicolons separate terms, and empty pieces are dropped. For example,
        /// "red;;blue " yields the two terms "red" and "blue".
        /// </summary>
        static readonly char[] SEPARATORS = new[] { ' ', ';' };
        private bool SearchTextListFilter(object item)
        {
            // Starts as false, so an item stays hidden when an exception is thrown, for example
            // when the item has no name.
            var found = false;
            try
            {
                // Blank or whitespace-only search text shows every item.
                if (string.IsNullOrWhiteSpace(SearchText))
                    return true;
                var appItem = item as AddContentToItemViewModel;
                var searchTestParts = SearchText.Split(SEPARATORS, StringSplitOptions.RemoveEmptyEntries);

                foreach (var searchItem in searchTestParts)
                {
                    // Every term must appear in the name; the first missing term ends the search,
                    // so "red blue" matches only names containing both "red" and "blue".
                    found = appItem.Name.IndexOf(searchItem, StringComparison.CurrentCultureIgnoreCase) != -1;
                    if (!found)
                        break;
                }
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
            return found;
        }

        #endregion
    }

}
