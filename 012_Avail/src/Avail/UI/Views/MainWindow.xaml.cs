/*
 * Runs the application's main window: it copies header settings declared on tab content onto the
 * window, fits the maximized window to its monitor's work area, collapses some controls when the
 * window is narrow, and keeps a system tray icon. Header attached properties set on a view are
 * passed up the visual tree to each MainWindow ancestor, either at once or after the view loads,
 * and selecting a tab also copies its content's values onto the window. A Win32 message hook,
 * added once the window handle exists, rewrites the maximize limits. The tray icon is built in the
 * constructor, shown by the visibility handler, restores the last non-minimized state when
 * clicked, and is disposed when the window closes.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using Avail.UI.Commands;
using Avail.UI.Extensions;
using Common.Logging;
using Hydrogen.Net;
using MaterialDesignThemes.Wpf;

namespace Avail.UI.Views
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : System.Windows.Window, IView
    {
        private static readonly ILog LOG = LogManager.GetLogger("Avail.UI");

        /// <summary>
        /// These strings are both the registered attached-property names and the case labels in
        /// NotifyWindow, which switches on Property.Name, so renaming one without matching the
        /// registration stops that property from reaching the window.
        /// </summary>
        private const string TABHOME = "TabHome";
        private const string HEADERTABISVISIBLE = "HeaderTabIsVisible";
        private const string HEADERISVISIBLE = "HeaderIsVisible";
        private const string HEADER = "Header";
        /// <summary>
        /// Last window state other than Minimized; if the window was never resized it keeps
        /// default(WindowState), which is Normal.
        /// </summary>
        private WindowState _storedWindowState;
        private System.Windows.Forms.NotifyIcon _notifyIcon;
        /// <summary>
        /// Keeps the balloon tip to one showing for the life of this window.
        /// </summary>
        private bool _hasShownNotification;

        public MainWindow()
        {
            InitializeComponent();
            // Must follow InitializeComponent so the icon field exists before any visibility or
            // closing handler reads it; those handlers also check for null.
            InitializeNotifyIcon();
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            this.Activate();
            Application.Current.MainWindow.Show();
        }

        #region Attached Properties
        /// <summary>
        /// Defaults to true, and changes go through PropertyChanged so that a value set on a nested
        /// view also reaches the hosting window.
        /// </summary>
        public static readonly DependencyProperty HeaderTabIsVisibleProperty =
            DependencyProperty.RegisterAttached(HEADERTABISVISIBLE, typeof(bool), typeof(MainWindow),
                new PropertyMetadata(true, PropertyChanged));

        public static bool GetHeaderTabIsVisible(DependencyObject target) =>
            (bool)target.GetValue(HeaderTabIsVisibleProperty);

        public static void SetHeaderTabIsVisible(DependencyObject target, bool value) =>
            target.SetValue(HeaderTabIsVisibleProperty, value);

        public static readonly DependencyProperty HeaderIsVisibleProperty =
            DependencyProperty.RegisterAttached(HEADERISVISIBLE, typeof(bool), typeof(MainWindow),
                new PropertyMetadata(true, PropertyChanged));

        public static bool GetHeaderIsVisible(DependencyObject target) =>
            (bool)target.GetValue(HeaderIsVisibleProperty);

        public static void SetHeaderIsVisible(DependencyObject target, bool value) =>
            target.SetValue(HeaderIsVisibleProperty, value);

        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.RegisterAttached(HEADER, typeof(System.Windows.UIElement), typeof(MainWindow),
                new PropertyMetadata(null, PropertyChanged));

        public static UIElement GetHeader(DependencyObject target) => (UIElement)target.GetValue(HeaderProperty);

        public static void SetHeader(DependencyObject target, UIElement value) => target.SetValue(HeaderProperty, value);

        /// <summary>
        /// A plain property, not attached; MainWindow_SizeChanged sets it from the window width and
        /// nothing forwards it up the tree.
        /// </summary>
        public static readonly DependencyProperty ControlVisibilityProperty =
            DependencyProperty.Register("ControlVisibility", typeof(Visibility), typeof(MainWindow),
                new PropertyMetadata(Visibility.Visible));

        public Visibility ControlVisibility
        {
            get => (Visibility)GetValue(ControlVisibilityProperty);
            set => SetValue(ControlVisibilityProperty, value);
        }

        /// <summary>
        /// Has no change callback, so unlike the header properties it is never copied to the
        /// window; TabItemHeader_PreviewMouseDown reads it straight from the selected tab's
        /// content.
        /// </summary>
        public static readonly DependencyProperty TabHomeProperty =
            DependencyProperty.RegisterAttached(TABHOME, typeof(ICommand), typeof(MainWindow),
                new PropertyMetadata());

        public static ICommand GetTabHome(DependencyObject target) => (ICommand)target.GetValue(TabHomeProperty);

        public static void SetTabHome(DependencyObject target, ICommand value) => target.SetValue(TabHomeProperty, value);
        #endregion

        /// <summary>
        /// Handles changes of the attached properties.
        /// </summary>
        /// <param name="d">The DependencyObject.</param>
        /// <param name="e">The DependencyPropertyChangedEventArgs.</param>
        private static void PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // An element with no visual parent yet, for example one still being built from XAML,
            // has no ancestors to walk, so forwarding waits until Loaded.
            if (VisualTreeHelper.GetParent(d) == null)
            {
                var ctl = d as FrameworkElement;
                if (ctl != null)
                {
                    // Declared null first so the lambda can refer to itself and unsubscribe, which
                    // makes the forwarding happen only on the first Loaded.
                    RoutedEventHandler onLoaded = null;
                    onLoaded = delegate(object s, RoutedEventArgs re)
                    {
                        ctl.Loaded -= onLoaded;
                        NotifyWindow(s as DependencyObject, s as DependencyObject, e);
                    };
                    ctl.Loaded += onLoaded;
                    return;
                }
            }

            // Also reached by parentless objects that are not FrameworkElements, where
            // NotifyWindow finds no parent and returns at once.
            NotifyWindow(d, d, e);
        }

        /// <summary>
        /// Notifies attached properties of a window change.
        /// </summary>
        /// <param name="child">The child.</param>
        /// <param name="objToTest">The object to test.</param>
        /// <param name="ee">The DependencyPropertyChangedEventArgs.</param>
        private static void NotifyWindow(DependencyObject child, DependencyObject objToTest,
            DependencyPropertyChangedEventArgs ee)
        {
            // Walks upward one visual parent per recursive call and stops at the root.
            var parent = VisualTreeHelper.GetParent(objToTest);
            if (parent == null)
            {
                // end of search
                return;
            }

            var win = parent as MainWindow;
            // Does not stop at the first MainWindow found; the recursion goes on to the root, so
            // every MainWindow ancestor gets the value.
            if (win != null)
            {
                // TabHome has no case here, so only the three header properties are copied onto
                // the window.
                switch (ee.Property.Name)
                {
                    case HEADERISVISIBLE:
                        SetHeaderIsVisible(win, (bool)ee.NewValue);
                        break;
                    case HEADER:
                        SetHeader(win, (UIElement)ee.NewValue);
                        break;
                    case HEADERTABISVISIBLE:
                        SetHeaderTabIsVisible(win, (bool)ee.NewValue);
                        break;
                }
            }

            NotifyWindow(child, parent, ee);
        }

        /// <summary>
        /// Determines whether the form is first load.
        /// </summary>
        private bool _isFirstLoad = true;

        #region Main Window Events

        /// <summary>
        /// Handles window state change.
        /// </summary>
        /// <param name="e">The event.</param>
        protected override void OnStateChanged(EventArgs e)
        {
            base.OnStateChanged(e);
            // While the window stays minimized the flag remains true, so the hide and show toggle
            // happens the first time it becomes Normal or Maximized, and only then.
            if (_isFirstLoad)
            {
                //Fix incorrect window size if started with default statup mode.
                if (WindowState == WindowState.Normal || WindowState == WindowState.Maximized)
                {
                    _isFirstLoad = false;
                    this.Visibility = Visibility.Hidden;
                    this.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Overrides OnSourceInitialized.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            // The HwndSource exists only from SourceInitialized on, so the hook cannot be added in
            // the constructor.
            HwndSource source = (HwndSource)PresentationSource.FromVisual(this);
            source.AddHook(new HwndSourceHook(HookProc));
        }

        /// <summary>
        /// Handles the main window messages (ie size, etc).
        /// </summary>
        public static IntPtr HookProc(
            IntPtr hwnd,
            int msg,
            IntPtr wParam,
            IntPtr lParam,
            ref bool handled)
        {
            // Changes the maximize limits and then returns zero without setting handled, so the
            // rewritten structure goes on to default processing.
            if (msg == 0x24) // WM_GETMINMAXINFO
            {
                var mmi = (Hydrogen.Net.Windows.MINMAXINFO)Marshal.PtrToStructure(lParam, typeof(Hydrogen.Net.Windows.MINMAXINFO));

                // Adjust the maximized size and position to fit the work area of the correct monitor
                uint MONITOR_DEFAULTTONEAREST = 0x00000002;
                // Picks the monitor holding most of the window, or the closest one, so a window on
                // a second screen maximizes there.
                IntPtr monitor = Hydrogen.Net.Windows.User32.MonitorFromWindow(hwnd, MONITOR_DEFAULTTONEAREST);

                if (monitor != IntPtr.Zero)
                {
                    Hydrogen.Net.Windows.MONITORINFO monitorInfo = new Hydrogen.Net.Windows.MONITORINFO();
                    monitorInfo.cbSize = Marshal.SizeOf(typeof(Hydrogen.Net.Windows.MONITORINFO));
                    Hydrogen.Net.Windows.User32.GetMonitorInfo(monitor, ref monitorInfo);
                    Hydrogen.Net.Windows.RECT rcWorkArea = monitorInfo.rcWork;
                    Hydrogen.Net.Windows.RECT rcMonitorArea = monitorInfo.rcMonitor;
                    // Offsets are taken relative to the monitor's own corner. Example: a 1920x1080
                    // monitor at origin 0 with a 40-pixel taskbar on its left has work area left
                    // 40, giving position X 40 and size X 1880; a second monitor at left 1920 with
                    // no taskbar gives X 0 and 1920.
                    mmi.ptMaxPosition.X = Math.Abs(rcWorkArea.Left - rcMonitorArea.Left);
                    mmi.ptMaxPosition.Y = Math.Abs(rcWorkArea.Top - rcMonitorArea.Top);
                    mmi.ptMaxSize.X = Math.Abs(rcWorkArea.Right - rcWorkArea.Left);
                    mmi.ptMaxSize.Y = Math.Abs(rcWorkArea.Bottom - rcWorkArea.Top);
                    // The largest size the user can drag to is the maximized size plus a fixed
                    // frame border on each side.
                    mmi.ptMaxTrackSize.X = mmi.ptMaxSize.X + (int)(2 * SystemParameters.FixedFrameVerticalBorderWidth);
                    mmi.ptMaxTrackSize.Y = mmi.ptMaxSize.Y + (int)(2 * SystemParameters.FixedFrameHorizontalBorderHeight);
                }

                // Copies the changed structure back into the memory lParam points to, which is how
                // the new limits reach Windows.
                Marshal.StructureToPtr(mmi, lParam, true);
            }
            else if (msg == 0x0084) // WM_NCHITTEST
            {
                int lParamInt;
                try
                {
                    // In a 64-bit process a pointer value outside the int range makes ToInt32
                    // throw, and the catch then marks the hit-test message as handled instead of
                    // letting the exception escape the hook.
                    lParamInt = lParam.ToInt32();
                }
                catch (OverflowException ex)
                {
                    handled = true;
                }
            }

            return IntPtr.Zero;
        }
        #endregion

        #region Window UI

        /// <summary>
        /// Handles menu tab control selection change.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event.</param>
        private void mTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // this handles the ohter control, which can trigger the mtabcontrol selection changed
            if (sender != null && sender != e.OriginalSource)
            {
                return;
            }

            // Only the first newly selected item is used; a change that only deselects leaves the
            // header values as they were.
            if (e.AddedItems.Count > 0)
            {
                var selectedTabitem = e.AddedItems[0] as TabItem;
                if (selectedTabitem != null)
                {
                    var content = selectedTabitem.Content as DependencyObject;

                    // Copies the new tab content's header settings onto the window, since
                    // PropertyChanged only forwards a value when it changes and switching tabs
                    // changes none of them.
                    SetHeader(this, GetHeader(content));
                    SetHeaderIsVisible(this, GetHeaderIsVisible(content));
                    SetHeaderTabIsVisible(this, GetHeaderTabIsVisible(content));
                }
            }
        }

        /// <summary>
        /// Handles size change of the main window.
        /// </summary>
        private void MainWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Example: at an ActualWidth of 1000 the controls bound to ControlVisibility collapse,
            // and at 1104 or more they show again.
            if (ActualWidth < 1104)
                ControlVisibility = Visibility.Collapsed;
            else
                ControlVisibility = Visibility.Visible;
        }

        /// <summary>
        /// Handles mouse down for toolbar.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event.</param>
        private void TabItemHeader_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var userControl = sender as UserControl;
                if (userControl != null)
                {
                    var tabItem = userControl.FindParent<TabItem>();
                    // Clicking the header of the tab that is already selected runs that content's
                    // TabHome command; a click that changes the selection is left to the
                    // SelectionChanged handler.
                    if (tabItem != null && tabItem.IsSelected)
                    {
                        var command = GetTabHome(tabItem.Content as DependencyObject);
                        if (command != null && command.CanExecute(null))
                        {
                            command.Execute(null);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                // Errors from the command are logged and not rethrown, so a failing command does
                // not break mouse handling.
                LOG.Error(exc);
            }
        }

        /// <summary>
        /// Initializes the notify icon, as a tray icon (right down next to your clock).
        /// </summary>
        private void InitializeNotifyIcon()
        {
            var notifyMenu = new System.Windows.Forms.ContextMenu();
            // The only right-click menu entry; it quits through the shared exit command and not by
            // closing this window.
            notifyMenu.MenuItems.Add("Exit AVAIL", OnQuitClicked);


            _notifyIcon = new System.Windows.Forms.NotifyIcon
            {
                BalloonTipText = "Click on the AVAIL tray icon to show.",
                BalloonTipTitle = "AVAIL Desktop has been minimized",
                Text = "AVAIL",
                Icon = Properties.Resources.availfavicon,

                // with a notify icon, ContextMenu is used to build functionality into right-click.
            };

            // The icon starts hidden, because Visible is not set here; ShowTrayIcon makes it
            // visible.
            _notifyIcon.Click += NotifyIcon_Click; // With a notify icon, Click is used for left-click.
            _notifyIcon.ContextMenu = notifyMenu;
        }
        #endregion

        #region Window Commands
        /// <summary>
        /// Handles closing of the main window.
        /// </summary>
        private void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            // Disposes the icon image and then the tray icon; clearing the field makes Notify and
            // ShowTrayIcon do nothing afterwards.
            _notifyIcon.Icon.Dispose();
            _notifyIcon.Dispose();
            _notifyIcon = null;
        }

        /// <summary>
        /// Handles window state changed.
        /// </summary>
        private void MainWindow_StateChanged(object sender, EventArgs e)
        {
            if (WindowState != WindowState.Minimized)
            {
                // Skipping Minimized lets a tray click restore a window that was maximized before
                // minimizing to Maximized and not to Normal.
                _storedWindowState = WindowState;
            }
        }

        /// <summary>
        /// Handles when the main window changes.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event.</param>
        private void MainWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Every visibility change, hiding or showing, leads to CheckTrayIcon.
            CheckTrayIcon();
        }

        /// <summary>
        /// Notifies the user.
        /// </summary>
        public void Notify()
        {
            if (_notifyIcon != null)
            {
                if (!_hasShownNotification)
                {
                    // The balloon asks for a 2000 ms timeout; later calls do nothing because of
                    // the flag.
                    _notifyIcon.ShowBalloonTip(2000);
                    _hasShownNotification = true;
                }
            }
        }

        /// <summary>
        /// Handles icon click.
        /// </summary>
        private void NotifyIcon_Click(object sender, EventArgs e)
        {
            this.Show();
            // Show comes first so the restored state applies to a visible window, and Activate
            // then brings it to the front.
            WindowState = _storedWindowState;
            this.Activate();
        }

        /// <summary>
        /// Checks the tray icon.
        /// </summary>
        private void CheckTrayIcon()
        {
            // Always asks for the icon to be shown, whatever the window's visibility.
            ShowTrayIcon(true);
        }

        /// <summary>
        /// Shows the tray icon.
        /// </summary>
        /// <param name="show">if set to true, show.</param>
        private void ShowTrayIcon(bool show)
        {
            if (_notifyIcon != null)
            {
                _notifyIcon.Visible = show;
            }
        }

        /// <summary>
        /// Handles quit from right-click menu.
        /// </summary>
        private void OnQuitClicked(object sender, EventArgs args)
        {
            MainWindowCommands.ExitCommand.Execute(null);
        }
        #endregion

        /// <summary>
        /// Handles preview of mouse down for the window (ie closes search box).
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event.</param>
        private void MainWindow_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // A press anywhere outside a SearchView closes the search box; a press inside one
                // leaves it open.
                if (((DependencyObject)Mouse.DirectlyOver).FindParent<SearchView>() == null)
                {
                    // Any exception here, for example when nothing is under the pointer, is
                    // swallowed so that the mouse press goes on as usual.
                    SearchCommands.CloseSearchBoxCommand.TryExecute(null);
                }
            }
            catch
            {

            }
        }
    }
}
