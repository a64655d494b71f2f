/*
 * Positions and runs a window that lists instances from an InstanceNavigatorViewModel, with the
 * Revit main window as its owner. The constructor reads the saved size, screen name and position
 * from the view model. Initialize then picks a location: the saved point when one is set and Revit
 * is still on the same screen, otherwise the bottom-right corner of the work area. Location and
 * size handlers keep the Position and Size properties current afterwards, and session-switch
 * events clear the saved position when a remote connection starts or ends. The selection handlers
 * scroll the chosen item into view, and wait for item containers first when the list is grouped.
 */
using AVAIL.UI.Core;
using AVAIL.UI.Core.Controls;
using AVAIL.UI.Core.Windows32;
using Avail.RevitPlugin.UI.Controls;
using Avail.RevitPlugin.UI.Helpers;
using Avail.RevitPlugin.UI.ViewModels;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Interop;

namespace Avail.RevitPlugin.UI.Views
{
    /// <summary>
    /// Interaction logic for InstancesView.xaml
    /// </summary>
    public partial class InstancesView : DialogBase
    {
        public Timer _typingTimer;
        /// <summary>
        /// Maps each screen device name to its display settings as read by CollectScreenInfo; a
        /// name seen twice keeps the later settings.
        /// </summary>
        private readonly Dictionary<string, User32.DEVMODE> _screenMapping = new Dictionary<string, User32.DEVMODE>();
        private InstanceNavigatorViewModel _viewModel;
        /// <summary>
        /// Stays empty until Initialize copies a saved name from the view model or the name of the
        /// screen Revit is on.
        /// </summary>
        private string _screenDeviceName = string.Empty;
        private readonly IntPtr _mainWindowHandle;
        /// <summary>
        /// Position and Size mirror the window's Left, Top, Width and Height; Initialize sets them
        /// last and the location and size handlers refresh them.
        /// </summary>
        private Point _position;
        private Size _size;

        private bool _screenSwitched = false;
        /// <summary>
        /// Static, so all instances of this window share it and it carries over between them; its
        /// first value is the session type when the type loads.
        /// </summary>
        private static bool _isRemoteSession = SystemInformation.TerminalServerSession;
        /// <summary>
        /// Holds the one grouped list that is waiting for its item containers; a later pending
        /// selection replaces it.
        /// </summary>
        private CommandListView _pendingSelector;

        public InstanceNavigatorViewModel ViewModel { get => _viewModel; set => Set(ref _viewModel, value); }
        public string ScreenName 
        { 
            get => _screenDeviceName;
            set => _screenDeviceName = value;
        }
        public Point Position
        {
            get => _position;
            set => _position = value;
        }
        public Size Size
        {
            get => _size;
            set => _size = value;
        }

        public InstancesView()
        {
            InitializeComponent();            
        }

        public InstancesView(InstanceNavigatorViewModel viewModel)
        {
            // Read before InitializeComponent because the owner lookup below and the Loaded
            // handler both use this handle.
            _mainWindowHandle = RevitApp.MainWindowHandle;
            InitializeComponent();

            Loaded += InstancesView_Loaded;
            // With the Revit window as owner, the dialog stays above it and minimizes with it.
            Owner = (HwndSource.FromHwnd(_mainWindowHandle).RootVisual as System.Windows.Window);
            ShowInTaskbar = true;
            WindowStartupLocation = WindowStartupLocation.Manual;

            // Must be assigned before Initialize, which reads size, screen name and position from
            // the view model.
            _viewModel = viewModel;            

            CollectScreenInfo();
            Initialize();
            // Records the session type after Initialize so the next window can tell whether a
            // saved position came from the other kind of session.
            _isRemoteSession = SystemInformation.TerminalServerSession;
                                           
            DataContext = this;
            // Attached only after Initialize has written Position and Size itself.
            LocationChanged += InstancesView_LocationChanged;
            SizeChanged += InstancesView_SizeChanged;
            Closing += InstancesView_Closing;

            // SystemEvents is static and would keep this window alive through the handler, so
            // Closing detaches it.
            SystemEvents.SessionSwitch += SystemEvents_SessionSwitch;
        }

        private void InstancesView_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            SystemEvents.SessionSwitch -= SystemEvents_SessionSwitch;
        }

        private void InstancesView_SizeChanged(object sender, SizeChangedEventArgs e)
        {   
            // Both handlers record Left and Top together with the size, so either event updates
            // both properties.
            var instancesView = sender as InstancesView;
            instancesView.Position = new Point(instancesView.Left, instancesView.Top);
            instancesView.Size = e.NewSize;
        }
        
        private void InstancesView_LocationChanged(object sender, EventArgs e)
        {
            var instancesView = sender as InstancesView;
            instancesView.Position = new Point(instancesView.Left, instancesView.Top);
            instancesView.Size = new Size(instancesView.Width, instancesView.Height);
        }

        /// <summary>
        /// Clearing the view model's position makes the next Initialize use the bottom-right
        /// default, because a point saved in one kind of session may not fit the other session's
        /// screens.
        /// </summary>
        private void SystemEvents_SessionSwitch(object sender, SessionSwitchEventArgs e)
        {
            // Reset position
            if(e.Reason == SessionSwitchReason.RemoteDisconnect)
            {
                _isRemoteSession = false;
                ViewModel.Position = new Point();
            }
            else if(e.Reason == SessionSwitchReason.RemoteConnect)
            {
                _isRemoteSession = true;
                ViewModel.Position = new Point();
            }
        }
        
        private void Initialize()
        {
            // An all-zero saved size counts as unset, so the XAML width and height are kept.
            Width = ViewModel.Size == new Size() ? Width : ViewModel.Size.Width;
            Height = ViewModel.Size == new Size() ? Height : ViewModel.Size.Height;
            ScreenName = ViewModel.ScreenName != null ? ViewModel.ScreenName : ScreenName;

            // The remote state at this point is the one recorded by the last window or session
            // switch, so this check compares it against the current session.
            if(SystemInformation.TerminalServerSession != _isRemoteSession)
            {
                ViewModel.Position = new Point();
            }
            
            // The default placement leaves 16 units from the right and 40 from the bottom of the
            // work area; for example, a 1920 by 1040 work area and a 400 by 300 window give Left
            // 1504 and Top 700.
            Left = ViewModel.Position == new Point() ? SystemParameters.WorkArea.Right - Width - 16 : ViewModel.Position.X;
            Top = ViewModel.Position == new Point() ? SystemParameters.WorkArea.Bottom - Height - 40 : ViewModel.Position.Y;
            
            if (!SystemInformation.TerminalServerSession)
            {
                LOG.Debug("Machine is not a remote session.");

                try
                {
                    var revitScreen = System.Windows.Forms.Screen.FromHandle(RevitMessage.DestinationWindow);
                    // With no saved screen name, the device name is compared against the empty
                    // string.
                    _screenSwitched = revitScreen.DeviceName != _screenDeviceName;
                    ScreenName = revitScreen.DeviceName;

                    // The saved point is reused only when one exists and Revit is on the same
                    // screen as when it was saved.
                    if (ViewModel.Position != new Point() && !_screenSwitched)
                    {                        
                        Left = ViewModel.Position.X;
                        Top = ViewModel.Position.Y;
                    }
                    else
                    {
                        // Screen working areas are in device pixels while Left and Top are in WPF
                        // units, so dividing by the scale converts them; at scale 1.5 a right edge
                        // of 3840 becomes 2560, and a 400-wide window gets Left 2144.
                        var scale = GetWindowsScaling();

                        Left = (revitScreen.WorkingArea.Right / scale) - Width - 16;
                        Top = (revitScreen.WorkingArea.Bottom / scale) - Height - 40;
                    }

                    LOG.Debug($"Device Name: {revitScreen.DeviceName} | Screen WorkingArea Right: {revitScreen.WorkingArea.Right} | Screen WorkingArea Bottom: {revitScreen.WorkingArea.Bottom}");
                    LOG.Debug($"Left: {Left} | Top: {Top}");
                }
                catch (Exception ex)
                {
                    // If the screen lookup fails, the window falls back to the bottom-right corner
                    // of the primary work area.
                    LOG.Error(ex);

                    Left = SystemParameters.WorkArea.Right - Width - 16;
                    Top = SystemParameters.WorkArea.Bottom - Height - 40;
                }
            }
            else
            {
                LOG.Debug("Machine is connected via remote session.");

                // In a remote session no screen lookup is done, so the window uses the saved point
                // or the work-area default.
                Left = ViewModel.Position == new Point() ? SystemParameters.WorkArea.Right - Width - 16 : ViewModel.Position.X;
                Top = ViewModel.Position == new Point() ? SystemParameters.WorkArea.Bottom - Height - 40 : ViewModel.Position.Y;
            }

            // Stored last so that Position and Size reflect whichever branch placed the window.
            Position = new Point(Left, Top);
            Size = new Size(Width, Height);
        }

        public static double GetWindowsScaling()
        {
            // Divides the primary screen's width in pixels by its width in WPF units; for example,
            // 3840 / 2560 = 1.5 at 150% scaling.
            return System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width / SystemParameters.PrimaryScreenWidth;
        }

        private void CollectScreenInfo()
        {
            try
            {
                // Each screen's current settings are queried, and dmSize must be filled in first
                // so the call knows the structure size.
                foreach (var screen in System.Windows.Forms.Screen.AllScreens)
                {
                    User32.DEVMODE dm = new User32.DEVMODE();
                    dm.dmSize = (short)Marshal.SizeOf(typeof(User32.DEVMODE));
                    User32.EnumDisplaySettings(screen.DeviceName, -1, ref dm);

                    if (!(_screenMapping.ContainsKey(screen.DeviceName)))
                    {
                        _screenMapping.Add(screen.DeviceName, dm);
                    }
                    else
                    {
                        _screenMapping[screen.DeviceName] = dm;
                    }
                }                
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
            
        }

        private void InstancesView_Loaded(object sender, RoutedEventArgs e)
        {
            // Software-only rendering is set on this window's own HwndSource, which exists only
            // once the window has loaded.
            var source = PresentationSource.FromVisual(this) as HwndSource;
            source.CompositionTarget.RenderMode = RenderMode.SoftwareOnly;

            // Activating Revit's main window hands focus back to Revit after the dialog appears.
            var mainWindow = HwndSource.FromHwnd(_mainWindowHandle).RootVisual as System.Windows.Window;
            mainWindow.Activate();
        }

        private void GroupingComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // A grouping change runs the view model's command with no parameter; failures are
                // logged and not rethrown.
                _viewModel.ChangeGroupingCommand.TryExecute(null);
            }
            catch(Exception ex)
            {
                LOG.Error(ex);
            }
        }

        private void InstanceItemListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                var selector = sender as CommandListView;
                if (selector != null)
                {
                    // In a grouped list the selected item's container may not exist yet, so the
                    // container is brought into view directly rather than through ScrollIntoView.
                    if (selector.IsGrouping)
                    {
                        if (selector.ItemContainerGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
                        {
                            // Deferred to Render priority so that layout has run before the
                            // container is brought into view.
                            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render, new Action(() =>
                            {
                                DelayedBringIntoView(selector);
                            }));
                        }
                        else
                        {
                            // Otherwise the code waits for the generator to finish; the handler
                            // unsubscribes itself once the containers exist.
                            _pendingSelector = selector;
                            selector.ItemContainerGenerator.StatusChanged += ItemContainerGenerator_StatusChanged;
                        }
                    }
                    else
                    {
                        selector.ScrollIntoView(selector.SelectedItem);
                    }
                }
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
        }

        private void ItemContainerGenerator_StatusChanged(object sender, EventArgs e)
        {
            try
            {
                var selector = _pendingSelector;
                if (selector != null)
                {
                    // Intermediate generator states are ignored, and the handler stays attached
                    // until generation completes.
                    if (selector.ItemContainerGenerator.Status != System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
                        return;

                    // Detached before the deferred call so it runs only once for each pending
                    // selection.
                    selector.ItemContainerGenerator.StatusChanged -= ItemContainerGenerator_StatusChanged;

                    Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render, new Action(() =>
                    {
                        DelayedBringIntoView(selector);
                    }));
                }
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
        }

        private static void DelayedBringIntoView(CommandListView selector)
        {
            try
            {
                // If the selected item has no generated container, this yields null and nothing is
                // scrolled.
                var selectedContainer = selector.ItemContainerGenerator.ContainerFromItem(selector.SelectedItem) as CommandListViewItem;
                selectedContainer?.BringIntoView();
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
        }

        private void NavigateInstanceButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Navigate User to existing instance
                var btn = (sender as System.Windows.Controls.Button);
                if (btn != null)
                {
                    // Each row's button carries its InstanceItemViewModel as DataContext, and
                    // making that item current in the collection view is the navigation step.
                    var item = (btn.DataContext as InstanceItemViewModel);
                    if (item != null)
                    {
                        _viewModel.InstancesListCollectionView.MoveCurrentTo(item);
                    }
                }
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
        }
    }
}
