/*
 * Code-behind for a dialog that lists instances, owned by the host application's main window. Its
 * size and starting location come from the view model's saved values, falling back to the
 * bottom-right corner of the work area, and its Position and Size properties follow every later
 * move or resize. On a local session the screen holding the message destination window is used,
 * and the saved location is dropped if that screen differs from the recorded one. A selection in a
 * grouped list is scrolled into view only after its item containers exist, waiting on the
 * generator's StatusChanged event when they don't yet.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using AVAIL.UI.Core.Windows32;
using AVAIL.UI.Core.Controls;
using Avail.RevitPlugin.UI.Helpers;
using Avail.RevitPlugin.UI.ViewModels;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using AVAIL.UI.Core;
using Screen = System.Windows.Forms.Screen;
using SystemInformation = System.Windows.Forms.SystemInformation;

namespace Avail.RevitPlugin.UI.Views {
     public partial class InstancesView : DialogBase
    {
        public System.Windows.Forms.Timer _typingTimer;

        private InstanceNavigatorViewModel _viewModel;
        private readonly IntPtr _mainWindowHandle;
        private Point _position;
        private Size _size;
        /// <summary>
        /// Set by Initialize to true when the current screen's device name differs from the
        /// recorded ScreenName; a switched screen forces the default corner placement.
        /// </summary>
        private bool _screenSwitched;
        /// <summary>
        /// Static, so every window of this type shares it and a new window sees the session kind
        /// the previous one recorded.
        /// </summary>
        private static bool _isRemoteSession = SystemInformation.TerminalServerSession;
        private string _screenDeviceName = string.Empty;
        /// <summary>
        /// Holds the list view waiting for containers; a second deferred selection before
        /// generation completes overwrites it.
        /// </summary>
        private CommandListView _pendingListView;
        /// <summary>
        /// Display settings per screen device name, filled by CollectScreenInfo; a repeated name
        /// replaces the earlier entry.
        /// </summary>
        private readonly Dictionary<string, User32.DEVMODE> _screenMapping = new Dictionary<string, User32.DEVMODE>();

        public InstanceNavigatorViewModel ViewModel {
            get => _viewModel;
            set => Set(ref _viewModel, value, nameof(ViewModel));
        }

        public string ScreenName {
            get => _screenDeviceName;
            set => _screenDeviceName = value;
        }

        public Point Position {
            get => _position;
            set => _position = value;
        }

        public Size Size {
            get => _size;
            set => _size = value;
        }

        public InstancesView() {
            InitializeComponent();
        }

        /// <summary>
        /// Order matters: the handle is read before the owner lookup, and _viewModel must be set
        /// before Initialize, which reads ViewModel throughout.
        /// </summary>
        public InstancesView(InstanceNavigatorViewModel viewModel) {
            _mainWindowHandle = RevitApp.MainWindowHandle;
            InitializeComponent();

            Loaded += InstancesView_Loaded;

            var owner = HwndSource.FromHwnd(_mainWindowHandle).RootVisual as Window;

            Owner = owner;
            ShowInTaskbar = true;
            // Manual startup location makes WPF honor the Left and Top values computed in
            // Initialize.
            WindowStartupLocation = WindowStartupLocation.Manual;

            _viewModel = viewModel;

            CollectScreenInfo();
            Initialize();
            // Records the session kind after Initialize, which compares the live value with the
            // one the last window recorded; SessionSwitch keeps it current afterwards.
            _isRemoteSession = SystemInformation.TerminalServerSession;

            // Bindings resolve against the window itself, reaching the view model through the
            // ViewModel property.
            DataContext = this;

            LocationChanged += InstancesView_LocationChanged;
            SizeChanged     += InstancesView_SizeChanged;
            Closing         += InstancesView_Closing;

            SystemEvents.SessionSwitch += SystemEvents_SessionSwitch;
        }

        /// <summary>
        /// SystemEvents is static, so without this unsubscribe its event would keep the closed
        /// window reachable.
        /// </summary>
        private void InstancesView_Closing(object sender, CancelEventArgs e) => SystemEvents.SessionSwitch -= SystemEvents_SessionSwitch;

        /// <summary>
        /// Both size and location handlers copy the live bounds into Position and Size, so those
        /// properties always reflect the last move or resize.
        /// </summary>
        private void InstancesView_SizeChanged(object sender, SizeChangedEventArgs e) {
            var instance = sender as InstancesView;
            instance.Position = new Point(instance.Left, instance.Top);
            instance.Size     = e.NewSize;
        }

        private void InstancesView_LocationChanged(object sender, EventArgs e) {
            var instance = sender as InstancesView;
            instance.Position = new Point(instance.Left, instance.Top);
            instance.Size     = new Size(instance.Width, instance.Height);
        }

        /// <summary>
        /// Connecting or disconnecting a remote session resets the saved position to 0,0, which
        /// Initialize treats as no saved position.
        /// </summary>
        private void SystemEvents_SessionSwitch(object sender, SessionSwitchEventArgs e) {

            if (e.Reason == SessionSwitchReason.RemoteDisconnect) {
                _isRemoteSession = false;
                ViewModel.Position = new Point();
            }
            else if (e.Reason == SessionSwitchReason.RemoteConnect) {
                _isRemoteSession = true;
                ViewModel.Position = new Point();
            }
        }

        /// <summary>
        /// Example with Width 300, Height 500 and a work area ending at 1920 by 1040: with no saved
        /// position, Left = 1920 - 300 - 16 = 1604 and Top = 1040 - 500 - 40 = 500.
        /// </summary>
        private void Initialize() {
            Width  = ViewModel.Size != new Size() ? ViewModel.Size.Width : Width;
            Height = ViewModel.Size != new Size() ? ViewModel.Size.Height : Height;
            // When the view model has no screen name, ScreenName stays empty, so the later
            // comparison marks the screen as switched.
            ScreenName = ViewModel.ScreenName != null ? ViewModel.ScreenName : ScreenName;

            // This is true when the live session kind differs from the recorded one; in that case
            // the saved position is discarded.
            if (!SystemInformation.TerminalServerSession == _isRemoteSession) {
                ViewModel.Position = new Point();
            }

            // A default Point means nothing was saved, so a window saved at exactly 0,0 is placed
            // as if new.
            Left = ViewModel.Position != new Point() ? ViewModel.Position.X : SystemParameters.WorkArea.Right - Width - 16;
            Top = ViewModel.Position != new Point() ? ViewModel.Position.Y : SystemParameters.WorkArea.Bottom - Height - 40;

            if (!SystemInformation.TerminalServerSession) {
                LOG.Debug("Machine is not a remote session.");

                try {
                    // Screen.FromHandle returns the screen containing the largest part of that
                    // window.
                    var screen = Screen.FromHandle(RevitMessage.DestinationWindow);

                    // store if screen matches the previous screen
                    _screenSwitched = screen.DeviceName != _screenDeviceName;

                    // Update Screen Name
                    ScreenName      = screen.DeviceName;

                    // Detect if local only
                    Left = ViewModel.Position != new Point() && !_screenSwitched ? ViewModel.Position.X : 
                                                                                  screen.WorkingArea.Right / GetWindowsScaling() - Width - 16;
                    // WorkingArea is in physical pixels; dividing by the scaling factor converts
                    // it to WPF units. With a factor of 1.5 and a right edge of 3840, Left becomes
                    // 2560 - Width - 16.
                    Top = ViewModel.Position != new Point() && !_screenSwitched ? ViewModel.Position.Y : 
                                                                                 screen.WorkingArea.Bottom / GetWindowsScaling() - Height - 40;

                    LOG.Debug($"Device Name: {screen.DeviceName} | Screen WorkingArea Right: {screen.WorkingArea.Right} | Screen WorkingArea Bottom: {screen.WorkingArea.Bottom}");
                    LOG.Debug($"Left: {Left} | Top: {Top}");
                }
                catch (Exception ex) {
                    // Any failure in screen detection falls back to the primary work area corner
                    // and ignores the saved position.
                    LOG.Error(ex);
                    Left = SystemParameters.WorkArea.Right - Width - 16;
                    Top  = SystemParameters.WorkArea.Bottom - Height - 40;
                }
            }
            else {
                LOG.Debug("Machine is connected via remote session.");
                Left = ViewModel.Position != new Point() ? ViewModel.Position.X : SystemParameters.WorkArea.Right - Width - 16;
                Top = ViewModel.Position != new Point() ? ViewModel.Position.Y : SystemParameters.WorkArea.Bottom - Height - 40;
            }

            Position = new Point(Left, Top);
            Size     = new Size(Width, Height);
        }

        /// <summary>
        /// The ratio of the primary screen's pixel width to its device-independent width, such as
        /// 2880 / 1920 = 1.5. Only the primary screen is measured, so the same factor is applied to
        /// every screen.
        /// </summary>
        public static double GetWindowsScaling() {
            return Screen.PrimaryScreen.Bounds.Width / SystemParameters.PrimaryScreenWidth;
        }

        private void CollectScreenInfo() {
            try {
                // An exception stops the loop and is logged, leaving the mapping with only the
                // screens handled before it.
                foreach (var s in Screen.AllScreens) {
                    // dmSize must hold the structure size before EnumDisplaySettings fills it, as
                    // the Win32 API requires.
                    var mode = new User32.DEVMODE() {
                        dmSize = (short) Marshal.SizeOf(typeof(AVAIL.UI.Core.Windows32.User32.DEVMODE))
                    };

                    AVAIL.UI.Core.Windows32.User32.EnumDisplaySettings(s.DeviceName, -1, ref mode);

                    if (!_screenMapping.ContainsKey(s.DeviceName))
                        _screenMapping.Add(s.DeviceName, mode);
                    else
                        _screenMapping[s.DeviceName] = mode;
                }
            }
            catch (Exception ex) {
                LOG.Error(ex);
            }
        }

        /// <summary>
        /// Switches this window to software rendering once its HwndSource exists, then activates
        /// the host main window so focus returns there.
        /// </summary>
        private void InstancesView_Loaded(object sender, RoutedEventArgs e) {

            (PresentationSource.FromVisual(this) as HwndSource).CompositionTarget.RenderMode = RenderMode.SoftwareOnly;
            HwndSource mainWindowSource = HwndSource.FromHwnd(_mainWindowHandle);

            var revitWindow = mainWindowSource.RootVisual as Window;
            revitWindow.Activate();
        }

        /// <summary>
        /// Exceptions from the command are logged rather than raised from the event handler.
        /// </summary>
        private void GroupingComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            try {
                ViewModel.ChangeGroupingCommand.TryExecute(null);

            }
            catch (Exception exception) {
                LOG.Error(exception);
            }
        }

        private void InstanceItemListView_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            try {
                if (sender is CommandListView listView) {

                    // In a grouped list the selected item's container may not exist yet, so
                    // bringing it into view waits until containers are generated.
                    if (listView.IsGrouping) {
                        if (listView.ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated) {
                            // postpone to get the correct item position
                            this.Dispatcher.BeginInvoke(DispatcherPriority.Render,
                                                        new Action(() => DelayedBringIntoView(listView)));
                        } else {
                            _pendingListView = listView;
                            listView.ItemContainerGenerator.StatusChanged += ItemContainerGenerator_StatusChanged;
                        }
                    }
                    else {
                        // Without grouping, ScrollIntoView alone scrolls to the selected item.
                        listView.ScrollIntoView(listView.SelectedItem);
                    }
                }
            }
            catch (Exception exception) {
                LOG.Error(exception);
            }
        }

        void ItemContainerGenerator_StatusChanged(object sender, EventArgs e) {
            try {
                // The sender is the item container generator, so the list view is the one kept
                // when the handler was attached.
                if (_pendingListView is CommandListView listView) {
                    // Intermediate generator statuses return early and leave the handler
                    // subscribed until generation completes.
                    if (listView.ItemContainerGenerator.Status != GeneratorStatus.ContainersGenerated) return;

                    // prevent memory leak
                    listView.ItemContainerGenerator.StatusChanged -= ItemContainerGenerator_StatusChanged;

                    // postpone to get the correct item position
                    this.Dispatcher.BeginInvoke(DispatcherPriority.Render,
                                                new Action(() => DelayedBringIntoView(listView)));

                }
            }
            catch (Exception exception) {
                LOG.Error(exception);
            }
        }

        /// <summary>
        /// Runs at Render priority after layout; if the selected item has no container, nothing
        /// happens.
        /// </summary>
        private static void DelayedBringIntoView(CommandListView listView) {
            try {
                var container = listView.ItemContainerGenerator.ContainerFromItem(listView.SelectedItem) as CommandListViewItem;
                container?.BringIntoView();
            }
            catch (Exception exception) {
                LOG.Error(exception);
            }
        }

        /// <summary>
        /// Makes the clicked button's row item the current item of the collection view.
        /// </summary>
        private void NavigateInstanceButton_Click(object sender, RoutedEventArgs e) {
            try {
                if (sender is Button button) {
                    if (button.DataContext is InstanceItemViewModel instanceViewModel) {
                        _viewModel.InstancesListCollectionView.MoveCurrentTo(instanceViewModel);
                    }
                }
            }
            catch (Exception exception) {
                LOG.Error(exception);
            }
        }
    }
}
