/*
 * Backs a window that lists the instance children of one item view model and lets the user filter
 * them by typed text, group them by room, level, host or owner view, and step through them one at
 * a time. Construction with an item inspects its children to decide which groupings to offer and
 * which one to start with. It then takes their default collection view, which the filter, grouping
 * and cycling methods all act on. Search text is debounced by a timer, so filtering runs only once
 * typing pauses.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Autodesk.Revit.DB;
using AVAIL.UI.Core;
using AVAIL.UI.Core.Commands;
using AVAIL.UI.Core.ViewModels;
using System.Windows.Forms;
using Avail.RevitPlugin.UI.Enums;

namespace Avail.RevitPlugin.UI.ViewModels
{
    public class InstanceNavigatorViewModel : ViewModelBase
    {
        private string _searchText = string.Empty;
        private string _windowTitle = "Instance Navigator";
        private InstanceGroup _instanceGroup = InstanceGroup.Room;
        /// <summary>
        /// Always begins with None; Initialize appends Room, Level, Host and View in that fixed
        /// order, each only when some child has a valid id of that kind.
        /// </summary>
        private readonly ObservableCollection<InstanceGroup> _groupings = new ObservableCollection<InstanceGroup> { InstanceGroup.None };

        /// <summary>
        /// Created on the first SearchText change; a Windows Forms timer, so its Tick runs on the
        /// UI thread.
        /// </summary>
        private Timer _typingTimer;

        /// <summary>
        /// Both characters split the search text into terms, so "door;level 2" yields three terms.
        /// </summary>
        private static readonly char[] SEPARATORS = new char[] { ' ', ';' };

        #region Constructors

        /// <summary>
        /// Starts with no grouping; in this form InstancesListCollectionView stays null until
        /// assigned, so the filter, grouping and cycling code has no view to act on.
        /// </summary>
        public InstanceNavigatorViewModel()
        {
            // Initialize to None until we can check for associated values
            _instanceGroup = InstanceGroup.None;
            _groupings = new ObservableCollection<InstanceGroup> { InstanceGroup.None };
        }

        /// <summary>
        /// The item is assigned first because Initialize reads it to build the title, groupings and
        /// collection view.
        /// </summary>
        public InstanceNavigatorViewModel(ItemViewModel itemViewModel) : this()
        {
            ItemViewModel = itemViewModel;
            Initialize();
        }

        #endregion

        #region Properties

        public ObservableCollection<InstanceGroup> GroupingsCollection
        {
            get { return _groupings; }
        }

        private ItemViewModel _itemViewModel;
        public ItemViewModel ItemViewModel
        {
            get { return _itemViewModel; }
            set { Set(ref _itemViewModel, value); }
        }

        /// <summary>
        /// Position, Size and ScreenName are only stored and notified here.
        /// </summary>
        private System.Windows.Point _position;
        public System.Windows.Point Position
        {
            get { return _position; }
            set { Set(ref _position, value); }
        }

        private Size _size;
        public Size Size
        {
            get { return _size; }
            set { Set(ref _size, value); }
        }

        private string _screenName;
        public string ScreenName
        {
            get { return _screenName; }
            set { Set(ref _screenName, value); }
        }

        public string WindowTitle
        {
            get { return _windowTitle; }
            set { Set(ref _windowTitle, value); }
        }

        /// <summary>
        /// Read by OnChangeGrouping; setting it alone does not regroup the list until
        /// ChangeGroupingCommand runs.
        /// </summary>
        public InstanceGroup InstanceGroup
        {
            get { return _instanceGroup; }
            set { Set(ref _instanceGroup, value); }
        }

        private bool _hasOwnerViews;
        /// <summary>
        /// True only when Initialize finds a child with a valid owner view.
        /// </summary>
        public bool HasOwnerViews
        {
            get { return _hasOwnerViews; }
            set { Set(ref _hasOwnerViews, value); }
        }

        /// <summary>
        /// Each change restarts a 400 ms timer, so typing "door" quickly applies the filter once,
        /// 400 ms after the last key, rather than four times.
        /// </summary>
        public string SearchText
        {
            get { return _searchText; }
            set
            {
                Set(ref _searchText, value);
                if (_typingTimer == null)
                {
                    _typingTimer = new Timer { Interval = 400 };
                    _typingTimer.Tick += this.HandleTypingTimerTimeout;
                }
                // stop if it is running
                _typingTimer.Stop();
                _typingTimer.Start();
            }
        }

        #endregion

        #region Commands

        public ICommand ClearCommand
        {
            get
            {
                return new CommandBase(OnClearSearch);
            }
        }

        public ICommand ChangeGroupingCommand
        {
            get
            {
                return new CommandBase(OnChangeGrouping);
            }
        }

        /// <summary>
        /// Always enabled; the handler wraps from the first item to the last.
        /// </summary>
        public ICommand PreviousCommand
        {
            get
            {
                return new CommandBase(OnPreviousInstance, CanPreviousInstance);
            }
        }

        public ICommand NextCommand
        {
            get
            {
                return new CommandBase(OnNextInstance, CanNextInstance);
            }
        }

        #endregion

        /// <summary>
        /// The default view of ItemViewModel.Children, so the filter, grouping and current position
        /// set here also apply to any other binding that uses that collection's default view.
        /// </summary>
        public ListCollectionView InstancesListCollectionView { get; set; }

        /// <summary>
        /// Method that initializes the state of this ViewModel.
        /// </summary>
        private void Initialize()
        {
            if (ItemViewModel == null)
                return;

            // Fields are written directly rather than through the properties, so no change
            // notifications fire; this runs from the constructor before any binding reads them.
            _windowTitle = $"Instance Navigator: {ItemViewModel.ItemTitle}";

            // The parent title is appended only for family-type lists: an item "A" whose parent is
            // "B" gives "Instance Navigator: A (B)".
            if (ItemViewModel.Parent != null && !string.IsNullOrEmpty(ItemViewModel.Parent.ItemTitle)
                && ItemViewModel.ItemListType == ItemListType.FamilyTypes)
            {
                _windowTitle = $"{_windowTitle} ({ItemViewModel.Parent.ItemTitle})";
            }

            // Room becomes the default when any child has a room; the None check stops it
            // replacing an already chosen group, which here is always None.
            if (ItemViewModel.Children.Any(x => x is InstanceItemViewModel c && c.RoomId != ElementId.InvalidElementId))
            {
                _groupings.Add(InstanceGroup.Room);

                // Default to Room
                if (_instanceGroup == InstanceGroup.None)
                    _instanceGroup = InstanceGroup.Room;
            }
            if (ItemViewModel.Children.Any(x => x is InstanceItemViewModel c && c.LevelId != ElementId.InvalidElementId))
            {
                _groupings.Add(InstanceGroup.Level);
            }
            if (ItemViewModel.Children.Any(x => x is InstanceItemViewModel c && c.HostId != ElementId.InvalidElementId))
            {
                _groupings.Add(InstanceGroup.Host);
            }
            // A valid owner view on any child makes View the starting group, overriding Room, and
            // sets HasOwnerViews.
            if (ItemViewModel.Children.Any(x => x is InstanceItemViewModel c && c.OwnerViewId != ElementId.InvalidElementId))
            {
                _groupings.Add(InstanceGroup.View);

                // overwrite with view
                _instanceGroup = InstanceGroup.View;

                _hasOwnerViews = true;
            }

            // The cast relies on WPF supplying a ListCollectionView as the default view of an
            // IList source.
            InstancesListCollectionView = (ListCollectionView)CollectionViewSource.GetDefaultView(ItemViewModel.Children);
        }

        private void OnClearSearch()
        {
            SearchText = string.Empty;
        }

        /// <summary>
        /// Stopping the timer after filtering makes the debounce fire once per pause rather than
        /// every 400 ms.
        /// </summary>
        private void HandleTypingTimerTimeout(object sender, EventArgs e)
        {
            if (sender is Timer timer)
            {
                ProcessSearchTextChange();
                timer.Stop();
            }
        }

        private void ProcessSearchTextChange()
        {
            // When the DeferRefresh scope ends, the view refreshes once and re-runs ListFilter on
            // every item against the current SearchText.
            using (InstancesListCollectionView.DeferRefresh())
            {
                InstancesListCollectionView.Filter = this.ListFilter;
            }
        }

        /// <summary>
        /// An item passes when the search is blank, or when every term occurs, case-insensitively
        /// in the current culture, in its subtitle or in a room, host, level or owner view name
        /// whose id is valid; names with invalid ids are never searched.
        /// </summary>
        private bool ListFilter(object item)
        {
            bool foundIt = false;

            try
            {
                InstanceItemViewModel model = item as InstanceItemViewModel;
                if (string.IsNullOrWhiteSpace(SearchText))
                {
                    foundIt = true;
                }
                else
                {
                    // For "lobby 2", both "lobby" and "2" must match, possibly in different
                    // fields; the loop stops at the first term that matches nothing.
                    string[] parts = SearchText.Split(SEPARATORS, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string part in parts)
                    {
                        // AND filter
                        foundIt = model.ItemSubTitle.IndexOf(part, StringComparison.CurrentCultureIgnoreCase) != -1 ||
                                  model.RoomId != ElementId.InvalidElementId && model.RoomName.IndexOf(part, StringComparison.CurrentCultureIgnoreCase) != -1 ||
                                  model.HostId != ElementId.InvalidElementId && model.HostName.IndexOf(part, StringComparison.CurrentCultureIgnoreCase) != -1 ||
                                  model.LevelId != ElementId.InvalidElementId && model.LevelName.IndexOf(part, StringComparison.CurrentCultureIgnoreCase) != -1 ||
                                  model.OwnerViewId != ElementId.InvalidElementId && model.OwnerViewName.IndexOf(part, StringComparison.CurrentCultureIgnoreCase) != -1;
                        if (foundIt == false)
                            break;
                    }
                }
            }
            catch (Exception)
            {
                // Any exception, such as from a null name or a non-instance item, keeps the item
                // visible.
                foundIt = true;
            }

            return foundIt;
        }

        /// <summary>
        /// Rebuilds grouping and sort from the current InstanceGroup: items are grouped and sorted
        /// by the chosen name, then by subtitle, and with None they are only sorted by subtitle.
        /// Clearing first keeps descriptions from stacking across switches; errors are logged, not
        /// rethrown.
        /// </summary>
        private void OnChangeGrouping()
        {
            try
            {
                using (InstancesListCollectionView.DeferRefresh())
                {
                    // Turns on live grouping so the view can move items between groups as their
                    // values change.
                    InstancesListCollectionView.IsLiveGrouping = true;

                    InstancesListCollectionView.GroupDescriptions.Clear();
                    InstancesListCollectionView.SortDescriptions.Clear();

                    switch (InstanceGroup)
                    {
                        case InstanceGroup.Room:
                            InstancesListCollectionView.GroupDescriptions.Add(new PropertyGroupDescription(nameof(InstanceItemViewModel.RoomName)));
                            InstancesListCollectionView.SortDescriptions.Add(new SortDescription(nameof(InstanceItemViewModel.RoomName), ListSortDirection.Ascending));
                            InstancesListCollectionView.SortDescriptions.Add(new SortDescription(nameof(InstanceItemViewModel.ItemSubTitle), ListSortDirection.Ascending));
                            break;
                        case InstanceGroup.Level:
                            InstancesListCollectionView.GroupDescriptions.Add(new PropertyGroupDescription(nameof(InstanceItemViewModel.LevelName)));
                            InstancesListCollectionView.SortDescriptions.Add(new SortDescription(nameof(InstanceItemViewModel.LevelName), ListSortDirection.Ascending));
                            InstancesListCollectionView.SortDescriptions.Add(new SortDescription(nameof(InstanceItemViewModel.ItemSubTitle), ListSortDirection.Ascending));
                            break;
                        case InstanceGroup.Host:
                            InstancesListCollectionView.GroupDescriptions.Add(new PropertyGroupDescription(nameof(InstanceItemViewModel.HostName)));
                            InstancesListCollectionView.SortDescriptions.Add(new SortDescription(nameof(InstanceItemViewModel.HostName), ListSortDirection.Ascending));
                            InstancesListCollectionView.SortDescriptions.Add(new SortDescription(nameof(InstanceItemViewModel.ItemSubTitle), ListSortDirection.Ascending));
                            break;
                        case InstanceGroup.View:
                            InstancesListCollectionView.GroupDescriptions.Add(new PropertyGroupDescription(nameof(InstanceItemViewModel.OwnerViewName)));
                            InstancesListCollectionView.SortDescriptions.Add(new SortDescription(nameof(InstanceItemViewModel.OwnerViewName), ListSortDirection.Ascending));
                            InstancesListCollectionView.SortDescriptions.Add(new SortDescription(nameof(InstanceItemViewModel.ItemSubTitle), ListSortDirection.Ascending));
                            break;
                        default:
                            InstancesListCollectionView.SortDescriptions.Add(new SortDescription(nameof(InstanceItemViewModel.ItemSubTitle), ListSortDirection.Ascending));
                            break;
                    }
                }
            }
            catch (System.Exception ex)
            {
                LOG.Error(ex);
            }
        }

        #region Instance Cycling

        /// <summary>
        /// Deselects the current item, steps back one, wraps from before the first item to the
        /// last, then selects the new current item and hands it to the shared double-click command.
        /// With three items at position 0, previous lands on position 2.
        /// </summary>
        private void OnPreviousInstance()
        {
            try
            {
                // Deselect the current instance
                if (InstancesListCollectionView.CurrentItem is InstanceItemViewModel currentInstance)
                    currentInstance.IsSelected = false;

                // Move to the previous
                InstancesListCollectionView.MoveCurrentToPrevious();

                // Check if we are before the first item, and return to the end
                if (InstancesListCollectionView.IsCurrentBeforeFirst)
                    InstancesListCollectionView.MoveCurrentToLast();

                // Get and select the new instance and execute the double-click command
                var newInstance = InstancesListCollectionView.CurrentItem as InstanceItemViewModel;
                newInstance.IsSelected = true;

                // The command receives the newly current item; the wrap step keeps the position
                // inside the list when it has items.
                AvailCommands.DoubleClickCommand.TryExecute(newInstance);
            }
            catch (System.Exception ex)
            {
                LOG.Error(ex);
            }
        }

        /// <summary>
        /// Always enabled, since wrapping leaves no end to stop at.
        /// </summary>
        private bool CanPreviousInstance() => true;

        /// <summary>
        /// Mirrors OnPreviousInstance in the other direction: from the last of three items, next
        /// wraps to position 0.
        /// </summary>
        private void OnNextInstance()
        {
            try
            {
                // Deselect the current instance
                if (InstancesListCollectionView.CurrentItem is InstanceItemViewModel currentInstance)
                    currentInstance.IsSelected = false;

                // Move to the next
                InstancesListCollectionView.MoveCurrentToNext();

                // Check if we are past the last item, and return to the start
                if (InstancesListCollectionView.IsCurrentAfterLast)
                    InstancesListCollectionView.MoveCurrentToFirst();

                // Get and select the new instance and execute the double-click command
                var newInstance = InstancesListCollectionView.CurrentItem as InstanceItemViewModel;
                newInstance.IsSelected = true;

                AvailCommands.DoubleClickCommand.TryExecute(newInstance);
            }
            catch (System.Exception ex)
            {
                LOG.Error(ex);
            }
        }

        private bool CanNextInstance() => true;

        #endregion
    }
}
