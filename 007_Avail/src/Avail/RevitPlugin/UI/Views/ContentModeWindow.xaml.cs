/*
 * Hosts a ContentModeListView in a window owned by Revit's main WPF window. It restores the size,
 * screen and position saved in the view model, falling back to the bottom-right corner of the
 * working area when no position is saved, the session type has changed or Revit now sits on a
 * different monitor. After construction, LocationChanged and SizeChanged keep Position and Size
 * current. A handler on the static SessionSwitch event clears the saved position when a remote
 * session connects or disconnects, and that handler is removed when the window closes.
 */
using AVAIL.UI.Core;
using AVAIL.UI.Core.Windows32;
using Avail.RevitPlugin.UI.Helpers;
using Avail.RevitPlugin.UI.ViewModels;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using RevitApplication = Autodesk.Revit.ApplicationServices.Application;
using Screen = System.Windows.Forms.Screen;

namespace Avail.RevitPlugin.UI.Views
{
    public partial class ContentModeWindow : AVAIL.UI.Core.Controls.DialogBase
    {
        ContentModeListView _view;
        public ContentModeListView View
        {
            get { return _view; }

            set { Set(ref _view, value); }
        }


        ContentModeListViewModel _viewModel;
        public ContentModeListViewModel ViewModel
        {
            get { return _viewModel; }

            set { Set(ref _viewModel, value); }
        }


        string _windowTitle;
        public string WindowTitle
        {
            get => _windowTitle;

            set => Set(ref _windowTitle, value);
        }

        /// <summary>
        /// The handle is read once, when the window is created, and is used both to set Owner and
        /// to reactivate Revit once the window has loaded.
        /// </summary>
        private readonly IntPtr _mainWindowHandle = RevitApp.MainWindowHandle;

        private Point _position;
        public Point Position
        {
            get => _position;

            set => _position = value;
        }


        private Size _size;
        public Size Size
        {
            get => _size;

            set => _size = value;
        }

        /// <summary>
        /// The name starts empty and Initialize replaces it with the saved screen name; it is
        /// compared against Revit's screen to detect a monitor switch.
        /// </summary>
        string _screenDeviceName = string.Empty;
        public string ScreenName
        {
            get => _screenDeviceName;

            set => _screenDeviceName = value;
        }

        bool _screenSwitched = false;
        /// <summary>
        /// This field is static, so it carries the last known session type from one window instance
        /// to the next.
        /// </summary>
        static bool _isRemoteSession = System.Windows.Forms.SystemInformation.TerminalServerSession;

        /// <summary>
        /// Maps each screen's device name to its current display mode, and is refilled by
        /// CollectScreenInfo.
        /// </summary>
        private readonly Dictionary<string, User32.DEVMODE> _screenMapping = new Dictionary<string, User32.DEVMODE>();

        public ContentModeWindow(ContentModeListView view, ContentModeListViewModel viewModel)
        {
            InitializeComponent();
            Loaded += ContentModeWindow_Loaded;
            Window mainWpfWindow = HwndSource.FromHwnd(_mainWindowHandle).RootVisual as Window;
            Owner = mainWpfWindow;
            ShowInTaskbar = true;
            // Manual placement is needed for the Left and Top values computed in Initialize to
            // take effect.
            WindowStartupLocation = WindowStartupLocation.Manual;
            View = view;
            ViewModel = viewModel;
            // Both calls read ViewModel, so they must come after View and ViewModel are assigned.
            CollectScreenInfo();
            Initialize();
            // Recorded after Initialize so the next window can tell whether the saved position
            // came from a different session type; SessionSwitch keeps it current meanwhile.
            _isRemoteSession = System.Windows.Forms.SystemInformation.TerminalServerSession;
            MainControl.Content = View;
            DataContext = this;
            // These handlers are attached after Initialize, which records Position and Size
            // itself.
            LocationChanged += ContentModeWindow_LocationChanged;
            SizeChanged += ContentModeWindow_SizeChanged;
            Closing += ContentModeWindow_Closing;
            // SystemEvents is static and would keep this window referenced, so Closing detaches
            // this handler again.
            SystemEvents.SessionSwitch += SystemEvents_SessionSwitch;
        }

        private void ContentModeWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            SystemEvents.SessionSwitch -= SystemEvents_SessionSwitch;
        }

        private void CollectScreenInfo()
        {
            try
            {
                var screens = System.Windows.Forms.Screen.AllScreens;

                foreach (var screen in screens)
                {
                    // EnumDisplaySettings requires dmSize to hold the structure's size before the
                    // call, and -1 asks for the current settings.
                    User32.DEVMODE dm = new User32.DEVMODE { dmSize = (short)Marshal.SizeOf(typeof(User32.DEVMODE)) };
                    User32.EnumDisplaySettings(screen.DeviceName, -1, ref dm);
                    // An existing entry is overwritten, so repeated calls keep the latest mode for
                    // each device.
                    if (!_screenMapping.ContainsKey(screen.DeviceName))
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

        private void SystemEvents_SessionSwitch(object sender, SessionSwitchEventArgs e)
        {
            // An empty Point counts as "no saved position", so the next placement falls back to
            // the bottom-right default.
            if (e.Reason == SessionSwitchReason.RemoteDisconnect)
            {
                _isRemoteSession = false;
                ViewModel.Position = new Point();
            }
            else if (e.Reason == SessionSwitchReason.RemoteConnect)
            {
                _isRemoteSession = true;
                ViewModel.Position = new Point();
            }
        }

        private void Initialize()
        {
            UpdateWindow();
            // A Size of (0,0) means nothing was saved, so the XAML width and height are kept.
            Width = ViewModel.Size == new Size() ? Width : ViewModel.Size.Width;
            Height = ViewModel.Size == new Size() ? Height : ViewModel.Size.Height;
            ScreenName = ViewModel.ScreenName != null ? ViewModel.ScreenName : ScreenName;
            // Session type changed since the last window was built, so the saved position is
            // discarded.
            if (System.Windows.Forms.SystemInformation.TerminalServerSession != _isRemoteSession)
            {
                ViewModel.Position = new Point();
            }
            // The default position sits 16 units left of the right edge and 40 above the bottom.
            // For example, a work area right edge of 1920 with Width 400 gives Left 1504, and a
            // bottom of 1040 with Height 300 gives Top 700. A window actually saved at (0,0) is
            // treated as unsaved.
            Left = ViewModel.Position == new Point() ? System.Windows.SystemParameters.WorkArea.Right - Width - 16 : ViewModel.Position.X;
            Top = ViewModel.Position == new Point() ? System.Windows.SystemParameters.WorkArea.Bottom - Height - 40 : ViewModel.Position.Y;

            //==================================================================================================
            // Handling multi-monitor setups where the window position is off-screen or on a wrong monitor
            //==================================================================================================
            if (!System.Windows.Forms.SystemInformation.TerminalServerSession)
            {
                LOG.Debug("Machine is not a remote session.");
                try
                {
                    // _screenSwitched becomes true when the screen holding Revit's message window
                    // differs from the saved screen name. The current screen is then remembered
                    // for later use.
                    var revitScreen = Screen.FromHandle(RevitMessage.DestinationWindow);
                    _screenSwitched = revitScreen.DeviceName != _screenDeviceName;
                    ScreenName = revitScreen.DeviceName;

                    // The saved position is reused only when one exists and Revit is still on the
                    // same screen.
                    if (ViewModel.Position != new Point() && !_screenSwitched)
                    {
                        Left = ViewModel.Position.X;
                        Top = ViewModel.Position.Y;
                    }
                    else
                    {

                        // WorkingArea is in physical pixels, while Left and Top are in WPF units,
                        // so the edges are divided by the scale factor. For example, 3840 / 1.5 =
                        // 2560, and with Width 400 that gives Left 2144.
                        var scaleFactor = GetWindowsScaling();
                        Left = revitScreen.WorkingArea.Right / scaleFactor - Width - 16;
                        Top = revitScreen.WorkingArea.Bottom / scaleFactor - Height - 40;
                    }

                    LOG.Debug($"Device Name: {revitScreen.DeviceName} | Screen WorkingArea Right: {revitScreen.WorkingArea.Right} | Screen WorkingArea Bottom: {revitScreen.WorkingArea.Bottom}");
                    LOG.Debug($"Left: {Left} | Top: {Top}");
                }
                catch (Exception ex)
                {
                    LOG.Error(ex);
                    //Default to bottom-right if unable to get previous screen
                    Left = System.Windows.SystemParameters.WorkArea.Right - Width - 16;
                    Top = System.Windows.SystemParameters.WorkArea.Bottom - Height - 40;
                }
            }
            //Remote/virtual sessions, position at the far-bottom-right since the device's display settings may not exist in the remote/virtual session
            else
            {
                LOG.Debug("Machine is connected via remote session.");
                Left = ViewModel.Position == new Point() ? System.Windows.SystemParameters.WorkArea.Right - Width - 16 : ViewModel.Position.X;
                Top = ViewModel.Position == new Point() ? System.Windows.SystemParameters.WorkArea.Bottom - Height - 40 : ViewModel.Position.Y;
            }

            // Track position and size as window changes
            Position = new Point(Left, Top);
            Size = new Size(Width, Height);
            //==================================================================================================
        }

        /// <summary>
        /// Get current windows DPI scaling
        /// Use this function while a WPF application is running
        /// </summary>
        /// <returns></returns>
        public static double GetWindowsScaling()
        {
            // This is the primary screen's pixel width divided by its WPF width. For example, 2880
            // / 1920 = 1.5 at 150% scaling.
            return Screen.PrimaryScreen.Bounds.Width / System.Windows.SystemParameters.PrimaryScreenWidth;
        }


        public void UpdateWindow()
        {
            // Only harvest content of Project file type gets the fixed title; every other item
            // shows its filename. With no selected item the expression is true, so the title
            // becomes null.
            var isProjectListItemOrLinked = !(ViewModel.SelectedListItem?.IsHarvestContent ?? false) || ViewModel.SelectedListItem.FileType != Enums.RevitFileType.Project;
            WindowTitle = isProjectListItemOrLinked ? ViewModel.SelectedListItem?.Filename : "Contoso";
        }

        private void ContentModeWindow_LocationChanged(object sender, EventArgs e)
        {
            ContentModeWindow window = sender as ContentModeWindow;
            // A move also refreshes Size, so both values stay paired.
            window.Position = new Point(window.Left, window.Top);
            window.Size = new Size(window.Width, window.Height);
        }

        private void ContentModeWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            ContentModeWindow window = sender as ContentModeWindow;
            window.Position = new Point(window.Left, window.Top);
            window.Size = e.NewSize;
        }

        private void ContentModeWindow_Loaded(object sender, RoutedEventArgs e)
        {
            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
            // Switches this window's composition target to software rendering.
            source.CompositionTarget.RenderMode = RenderMode.SoftwareOnly;

            Window mainWpfWindow = HwndSource.FromHwnd(_mainWindowHandle).RootVisual as Window;
            // Reactivating Revit's main window gives focus back to Revit after this window
            // appears.
            mainWpfWindow.Activate();
        }

        /// <summary>
        /// This is the same pixel-to-WPF conversion used for the fallback position in Initialize.
        /// </summary>
        public double GetWorkAreaWidth(Screen screen, double scaleFactor)
        {
            return screen.WorkingArea.Right / scaleFactor;
        }

        public double GetWorkAreaHeight(Screen screen, double scaleFactor)
        {
            return screen.WorkingArea.Bottom / scaleFactor;
        }
    }
}
