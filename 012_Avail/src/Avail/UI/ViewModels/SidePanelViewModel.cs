/*
 * Keeps the state of a side panel strip: which items are registered, which are shown for the
 * current main region, and which one is open with what header, width and tool buttons. Items are
 * registered through AddItem into static lists shared by every instance, except lens items, which
 * go straight into their bound collection. ToggleByMainRegion then copies the static and dynamic
 * registrations that match a region into the bound collections. Selecting an item through
 * SelectionChangeCommand or OpenPanel runs OnSelectionChange, which copies the item's settings
 * onto the panel, deselects the rest and raises SelectionChanged. Deselecting an item goes to the
 * collapse command, and CollapsePanel shrinks the strip back to its closed width.
 */
using AVAIL.Infrastructure;
using Avail.UI.Commands;
using Avail.UI.Controls;
using Avail.UI.Lenses;
using Avail.UI.Views;
using Avail.UI.Views.SidePanelViews;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Avail.UI.ViewModels
{
    public class SidePanelViewModel : ViewModelBase
    {
        /// <summary>
        /// Width of the strip when no item is open; it is also the starting value of Width and
        /// MinWidth.
        /// </summary>
        private const double CLOSED_MIN_WIDTH = 40;
        /// <summary>
        /// Minimum width once an item is open, applied by OnSelectionChange and undone by
        /// CollapsePanel.
        /// </summary>
        private const double OPEN_MIN_WIDTH = 48;
        public delegate void SelectionChangeEventHandler(object sender, SidePanelItemViewModel args);
        /// <summary>
        /// Raised from OnSelectionChange with the newly selected item before CurrentItem is
        /// updated, so handlers that read CurrentItem still see the previously open item.
        /// </summary>
        public event SelectionChangeEventHandler SelectionChanged;

        private string _header;
        private Visibility _helpVisibility = Visibility.Collapsed;
        private Visibility _contentVisibility = Visibility.Collapsed;
        private Visibility _splitterVisibility = Visibility.Collapsed;
        private Visibility _expandAllVisibility;
        private Visibility _devToolsVisibility = Visibility.Collapsed;
        private SidePanelViewMode _viewMode = SidePanelViewMode.Panel;
        private MainRegionMode _currentRegion;
        private SidePanelItemViewModel _currentItem;
        private double _width = CLOSED_MIN_WIDTH;
        private double _minWidth = CLOSED_MIN_WIDTH;

        public ObservableCollection<SidePanelItemViewModel> StaticSidePanelItems { get; } = new ObservableCollection<SidePanelItemViewModel>();
        public ObservableCollection<SidePanelItemViewModel> DynamicSidePanelItems { get; } = new ObservableCollection<SidePanelItemViewModel>();
        public ObservableCollection<SidePanelItemViewModel> LensSidePanelItems { get; } = new ObservableCollection<SidePanelItemViewModel>();
        /// <summary>
        /// These registration lists are static, so every instance of this view model shares them,
        /// and Clear on any instance empties them for all. Static and dynamic items reach the bound
        /// collections only through ToggleByMainRegion; hidden items never appear in a bound
        /// collection but are still searched through SidePanelItems.
        /// </summary>
        internal static readonly List<SidePanelItemViewModel> _hiddenItems = new List<SidePanelItemViewModel>();
        internal static readonly List<SidePanelItemViewModel> _dynamicItems = new List<SidePanelItemViewModel>();
        internal static readonly List<SidePanelItemViewModel> _staticItems = new List<SidePanelItemViewModel>();

        /// <summary>
        /// Union drops duplicates, so an item registered in more than one place appears once. The
        /// order is static, dynamic, lens, then hidden, which decides the item OpenPanel's
        /// FirstOrDefault picks when several share a SidePanelMode. The sequence is recomputed on
        /// each access.
        /// </summary>
        public IEnumerable<SidePanelItemViewModel> SidePanelItems => StaticSidePanelItems.Union(DynamicSidePanelItems).Union(LensSidePanelItems).Union(_hiddenItems);

        public string Header
        {
            get { return _header; }
            set { Set(ref _header, value); }
        }

        public MainRegionMode CurrentMainRegionMode
        {
            get { return _currentRegion; }
            set { Set(ref _currentRegion, value); }
        }

        public Visibility ExpandAllVisibility
        {
            get { return _expandAllVisibility; }
            set { Set(ref _expandAllVisibility, value); }
        }
        /// <summary>
        /// Setting this also pushes the value onto the current item, so assigning it after
        /// CurrentItem makes the newly opened item visible, and collapsing hides it.
        /// </summary>
        public Visibility ContentVisibility
        {
            get { return _contentVisibility; }
            set
            {
                if (CurrentItem != null)
                    CurrentItem.Visibility = value;
                Set(ref _contentVisibility, value);
            }
        }

        private Visibility _expandVisibility;

        public Visibility ExpandVisibility
        {
            get { return _expandVisibility; }
            set { Set(ref _expandVisibility, value); }
        }
        public Visibility HelpVisibility
        {
            get { return _helpVisibility; }
            set { Set(ref _helpVisibility, value); }
        }
        public Visibility DevToolsVisibility
        {
            get { return _devToolsVisibility; }
            set { Set(ref _devToolsVisibility, value); }
        }
        public object Content { get; set; }
        public SidePanelViewMode ViewMode
        {
            get { return _viewMode; }
            set { Set(ref _viewMode, value); }
        }
        /// <summary>
        /// True only when the open item includes Half among its flag-combined AvailableViewModes;
        /// for example Panel|Half gives true, Panel alone gives false, and no open item gives
        /// false.
        /// </summary>
        public bool IsThreeStates
        {
            get { return CurrentItem != null && (CurrentItem.AvailableViewModes & SidePanelViewMode.Half) == SidePanelViewMode.Half; }
        }
        public double MinWidth
        {
            get { return _minWidth; }
            set { Set(ref _minWidth, value); }
        }

        public double Width
        {
            get { return _width; }
            set { Set(ref _width, value); }
        }

        public Visibility SplitterVisibility
        {
            get
            {
                return _splitterVisibility;
            }
            set
            {
                Set(ref _splitterVisibility, value);
            }
        }

        public SidePanelItemViewModel CurrentItem
        {
            get { return _currentItem; }
            set { Set(ref _currentItem, value); }
        }

        /// <summary>
        /// Each read builds a new RelayCommand instance around the handler.
        /// </summary>
        public ICommand SelectionChangeCommand => new RelayCommand<SidePanelItemViewModel>(OnSelectionChange);
        public ICommand HelpCommand => new RelayCommand<SidePanelItemViewModel>(OnLaunchSidePanelItemHelp);
        public ICommand DevToolsCommand => new RelayCommand<SidePanelItemViewModel>(OnLaunchDevTools);

        /// <summary>
        /// Browsers hosted by lens items are disposed and their content is dropped before the
        /// collection is emptied. The splitter that AddItem showed for lenses is hidden again.
        /// </summary>
        public void ClearLenses()
        {
            SplitterVisibility = Visibility.Collapsed;
            foreach (var itemModel in LensSidePanelItems)
            {
                if (itemModel.Content is LensBrowser lensBrowser)
                    lensBrowser.DisposeBrowser();
                itemModel.Content = null;
            }
            LensSidePanelItems.Clear();
        }

        /// <summary>
        /// Rebuilds the visible static and dynamic lists for a region. Reset first empties them and
        /// removes the lenses, then each registered item whose MainRegionModes flags contain
        /// selectedRegion is re-added in registration order. HasFlag with a zero region is true for
        /// every item, so a zero value shows all of them.
        /// </summary>
        public void ToggleByMainRegion(MainRegionMode selectedRegion)
        {
            Reset();
            foreach (var dynamicSidePanelItem in _dynamicItems)
            {
                if (dynamicSidePanelItem.MainRegionModes.HasFlag(selectedRegion))
                    DynamicSidePanelItems.Add(dynamicSidePanelItem);
            }
            foreach (var staticSidePanelItem in _staticItems)
            {
                if (staticSidePanelItem.MainRegionModes.HasFlag(selectedRegion))
                    StaticSidePanelItems.Add(staticSidePanelItem);
            }
        }

        public void AddItem(
         object content,
         string icon,
         string tooltip,
         MainRegionMode mainRegionModes,
         SidePanelViewMode defaultViewMode,
         SidePanelViewMode availableViewModes,
         SidePanelMode sidePanelMode,
         SidePanelType type)
        {
            // The tooltip string fills both Text, which becomes the panel Header on selection, and
            // Tooltip.
            var item = new SidePanelItemViewModel
            {
                Content = content,
                Icon = icon,
                Text = tooltip,
                Tooltip = tooltip,
                DefaultViewMode = defaultViewMode,
                AvailableViewModes = availableViewModes,
                SidePanelMode = sidePanelMode,
                Type = type,
                MainRegionModes = mainRegionModes
            };
            AddItem(item);
        }

        /// <summary>
        /// Routes the item by Type. Static and dynamic items are only recorded and show up after
        /// the next ToggleByMainRegion; lens items appear at once and reveal the splitter; hidden
        /// items stay reachable through SidePanelItems and OpenPanel. Any other Type value throws
        /// ArgumentException.
        /// </summary>
        public void AddItem(SidePanelItemViewModel item)
        {
            switch (item.Type)
            {
                case SidePanelType.Static: _staticItems.Add(item);
                    break;
                case SidePanelType.Dynamic: _dynamicItems.Add(item);
                    break;
                case SidePanelType.Lens:
                    LensSidePanelItems.Add(item);
                    SplitterVisibility = Visibility.Visible;
                    break;
                case SidePanelType.Hidden:
                    _hiddenItems.Add(item);
                    break;
                default:
                    throw new ArgumentException("Unsupported SidePanelType");
            }
        }

        /// <summary>
        /// Empties the bound collections and lenses but keeps the static and dynamic registrations,
        /// so ToggleByMainRegion can fill them again.
        /// </summary>
        public void Reset()
        {
            StaticSidePanelItems.Clear();
            DynamicSidePanelItems.Clear();
            ClearLenses();
        }

        /// <summary>
        /// Unlike Reset, this also forgets every registered static, dynamic and hidden item;
        /// because those lists are static, the change affects all instances.
        /// </summary>
        public void Clear()
        {
            Reset();
            _staticItems.Clear();
            _dynamicItems.Clear();
            _hiddenItems.Clear();
        }

        public void CollapseAll()
        {
        }

        /// <summary>
        /// Handles a change of an item's IsSelected flag, which must already hold the new state
        /// when this runs; OpenPanel sets it before calling.
        /// </summary>
        public void OnSelectionChange(SidePanelItemViewModel sidePanelItem)
        {
            if (sidePanelItem.IsSelected)
            {
                Content = sidePanelItem.Content;
                ViewMode = sidePanelItem.DefaultViewMode;
                ExpandVisibility = sidePanelItem.ExpandVisibility;
                HelpVisibility = sidePanelItem.HelpVisibility;
                DevToolsVisibility = sidePanelItem.DevToolsVisibility;
                Header = sidePanelItem.Text;
                // Panel takes a quarter and Half takes half of the main window width, never less
                // than 400; any other default view mode leaves the current Width unchanged.
                if (sidePanelItem.DefaultViewMode == SidePanelViewMode.Panel)
                    Width = SetWidth(.25);
                else if (sidePanelItem.DefaultViewMode == SidePanelViewMode.Half)
                    Width = SetWidth(.5);
                // Keeps the selection exclusive across every visible and hidden item.
                foreach (var sidePanelItemViewModel in SidePanelItems)
                {
                    if (sidePanelItemViewModel != sidePanelItem)
                        sidePanelItemViewModel.IsSelected = false;
                }
                MinWidth = OPEN_MIN_WIDTH;
                // The event fires before CurrentItem changes; the ContentVisibility assignment
                // after CurrentItem then makes the new item visible through that property's
                // setter.
                SelectionChanged?.Invoke(this, sidePanelItem);
                CurrentItem = sidePanelItem;
                ContentVisibility = Visibility.Visible;
                // Clears leftover content in a preview control before bindings are notified.
                TryResetControl(sidePanelItem);
                NotifyChanges();

               
            }
            else
            {
                // On deselection, a mass tag editor's view model is reset before the collapse
                // command runs.
                if (sidePanelItem.Content is MassTagEditorView massTagEditorView)
                {
                    var viewModel = massTagEditorView.DataContext as TagViewModel;
                    viewModel?.Reset();
                }
                SidePanelCommands.CollapsePanelCommand.TryExecute();
                
            }
        }

        /// <summary>
        /// Opens the item's HelpUrl in a WebView2 inside a new window titled with the item text
        /// followed by " help". A null or malformed HelpUrl makes the Uri constructor throw; that
        /// failure and any other is logged, not rethrown.
        /// </summary>
        private void OnLaunchSidePanelItemHelp(SidePanelItemViewModel obj)
        {
            try
            {

                var header = $"{obj.Text} help";
                var window = new Microsoft.Web.WebView2.Wpf.WebView2
                {
                    Source = new Uri(obj.HelpUrl)
                };

                var model = new NewWindowViewModel(
                    window,
                    title: header,
                    icon: obj.Icon);
                MainWindowCommands.NewWindowCommand.TryExecute(model);

            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
        }

        /// <summary>
        /// Passes null to the preview view model's SetContent when the item hosts a
        /// ContentPreviewView; other content is left alone, and exceptions are logged.
        /// </summary>
        private void TryResetControl(SidePanelItemViewModel obj)
        {
            try
            {
                if (obj.Content is ContentPreviewView previewView)
                {
                    if (previewView.DataContext is ContentPreviewViewModel viewModel)
                    {
                        viewModel.SetContent(null);
                    }
                }
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
        }

        /// <summary>
        /// Lens items hosting a LensBrowser open that browser's dev tools; otherwise a
        /// ContentPreviewView backed by a ContentPreviewViewModel opens its own. Items matching
        /// neither do nothing, and failures are logged.
        /// </summary>
        private void OnLaunchDevTools(SidePanelItemViewModel obj)
        {
            try
            {
                if (obj is LensSidePanelItemViewModel
                        {
                            Content: LensBrowser lensBrowser
                        })
                    lensBrowser.LaunchDevTools();
                else if (obj.Content is ContentPreviewView contentPreviewView)
                {
                    if (contentPreviewView.DataContext is ContentPreviewViewModel viewModel)
                    {
                        viewModel.LaunchDevTools();
                    }
                }
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
        }


        /// <summary>
        /// Returns a fraction of the main window's actual width, truncated to int, with a floor of
        /// 400. For a window 1920 wide, .25 gives 480 and .5 gives 960; for a window 1200 wide, .25
        /// gives 300, so 400 is returned.
        /// </summary>
        public int SetWidth(double factor)
        {
            var windowWidth = Application.Current.MainWindow.ActualWidth;

            var width = windowWidth * factor;
            if (width > 400)
                return (int)width;

            return 400;
        }

        /// <summary>
        /// Restores the closed state: resets an open mass tag editor, clears IsSelected on every
        /// item, shrinks MinWidth and Width to the closed width, and returns ViewMode to Panel. It
        /// also hides the content, and through the ContentVisibility setter the current item.
        /// CurrentItem itself is kept.
        /// </summary>
        public void CollapsePanel()
        {

            if (CurrentItem?.Content is MassTagEditorView massTagEditorView)
            {
                var viewModel = massTagEditorView.DataContext as TagViewModel;
                viewModel?.Reset();
            }
            if (CurrentItem != null)
                CurrentItem.IsSelected = false;
            foreach (var sidePanelItemViewModel in SidePanelItems)
            {
                sidePanelItemViewModel.IsSelected = false;
            }
            MinWidth = CLOSED_MIN_WIDTH;
            Width = CLOSED_MIN_WIDTH;
            ContentVisibility = Visibility.Collapsed;
            ViewMode = SidePanelViewMode.Panel;
            NotifyChanges();
        }

        /// <summary>
        /// ChannelDetails, ChannelGroupDetails and Properties are first forwarded to
        /// DetailsCommands.SelectionChangeCommand and then treated as Details, so the panel opens
        /// the Details item and the header becomes "Details".
        /// </summary>
        public void OpenPanel(SidePanelMode sidePanelMode)
        {
            var isVirtualEvent = sidePanelMode == SidePanelMode.ChannelDetails || sidePanelMode == SidePanelMode.ChannelGroupDetails || sidePanelMode == SidePanelMode.Properties;
            if (isVirtualEvent)
                DetailsCommands.SelectionChangeCommand.TryExecute(sidePanelMode);
            sidePanelMode = isVirtualEvent ? SidePanelMode.Details : sidePanelMode;
            if (sidePanelMode == SidePanelMode.ChannelDetails)
                Header = "Channel Details";
            else if (sidePanelMode == SidePanelMode.ChannelGroupDetails)
                Header = "Channel Group Details";
            else if (sidePanelMode == SidePanelMode.Properties)
                Header = "Content Details";
            else if (sidePanelMode == SidePanelMode.Details)
                Header = "Details";

            // Only the first item with the mode, in SidePanelItems order, is opened; if none
            // matches, only the header changes. When an item is found, OnSelectionChange replaces
            // the header with the item's Text.
            var sidePanelItem = SidePanelItems.FirstOrDefault(x => x.SidePanelMode == sidePanelMode);
            if (sidePanelItem != null)
            {
                sidePanelItem.IsSelected = true;
                OnSelectionChange(sidePanelItem);
            }
        }
    }
}
