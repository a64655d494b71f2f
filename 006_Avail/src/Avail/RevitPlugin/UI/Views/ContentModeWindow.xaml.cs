/*
 * Owned window that hosts a ContentModeListView. It sizes and places itself from the size,
 * position and screen name stored on its view model. The constructor collects display modes per
 * screen, runs Initialize to choose size and position, and then records the session kind. After
 * that it hooks move, resize, close and session-switch events. The static _isRemoteSession is
 * shared by every instance, so a saved position is dropped when the next window opens in a
 * different kind of session, local or remote. Position, Size and ScreenName are kept current as
 * the window moves, without change notification, for later reading.
 */
using AVAIL.UI.Core.Windows32;
using Avail.RevitPlugin.UI.ViewModels;
using AVAIL.UI.Core.Controls;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Interop;
using System.Windows.Media;
using Avail.RevitPlugin.UI.Helpers;

namespace Avail.RevitPlugin.UI.Views
{
  public partial class ContentModeWindow : DialogBase
  {
    private ContentModeListView _view;
    private ContentModeListViewModel _viewModel;
    private string _windowTitle;
    private string _screenDeviceName = string.Empty;
    private readonly IntPtr _mainWindowHandle;
    /// <summary>
    /// Maps each screen device name to its current display mode; a repeated name overwrites the
    /// earlier entry.
    /// </summary>
    private readonly Dictionary<string, User32.DEVMODE> _screenMapping = new Dictionary<string, User32.DEVMODE>();
    private Point _position;
    private Size _size;
    private bool _screenSwitched;
    /// <summary>
    /// Static, so all windows share it; it starts as the session kind when the class is first used.
    /// </summary>
    private static bool _isRemoteSession = SystemInformation.TerminalServerSession;

    public ContentModeWindow(ContentModeListView view, ContentModeListViewModel viewModel)
    {
      _mainWindowHandle = RevitApp.MainWindowHandle;

      InitializeComponent();

      Loaded += ContentModeWindow_Loaded;

      // Uses Revit's main window as Owner, so this window stays above Revit and minimizes with it.
      var parentWindow = HwndSource.FromHwnd(_mainWindowHandle).RootVisual as Window;
      Owner = parentWindow;
      ShowInTaskbar = true;
      WindowStartupLocation = WindowStartupLocation.Manual;

      View = view;
      ViewModel = viewModel;

      CollectScreenInfo();
      Initialize();
      // The session kind is captured after Initialize so the next window can tell whether the saved
      // position came from a different kind of session.
      _isRemoteSession = SystemInformation.TerminalServerSession;
      MainControl.Content = View;
      DataContext = this;

      LocationChanged += ContentModeWindow_LocationChanged;
      SizeChanged += ContentModeWindow_SizeChanged;
      Closing += ContentModeWindow_Closing;
      SystemEvents.SessionSwitch += SystemEvents_SessionSwitch;
    }

    private void ContentModeWindow_Closing(object sender, CancelEventArgs e)
    {
      // SystemEvents is static and holds its handlers, so the subscription is removed on close to
      // release this window.
      SystemEvents.SessionSwitch -= SystemEvents_SessionSwitch;
    }

    private void CollectScreenInfo()
    {
      try
      {
        foreach (var screen in Screen.AllScreens)
        {
          // Win32 requires dmSize to hold the structure size before EnumDisplaySettings fills the
          // mode for the current settings.
          var mode = new User32.DEVMODE { dmSize = (short)Marshal.SizeOf(typeof(User32.DEVMODE)) };
          User32.EnumDisplaySettings(screen.DeviceName, User32.ENUM_CURRENT_SETTINGS, ref mode);
          if (!_screenMapping.ContainsKey(screen.DeviceName))
          {
            _screenMapping.Add(screen.DeviceName, mode);
          }
          else
          {
            _screenMapping[screen.DeviceName] = mode;
          }
        }
      }
      catch (Exception ex)
      {
        LOG.Error(ex);
      }
    }

    public ContentModeListView View
    {
      get => _view;
      set => Set(ref _view, value);
    }

    public ContentModeListViewModel ViewModel
    {
      get => _viewModel;
      set => Set(ref _viewModel, value);
    }

    public string WindowTitle
    {
      get => _windowTitle;
      set => Set(ref _windowTitle, value);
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

    public string ScreenName
    {
      get => _screenDeviceName;
      set => _screenDeviceName = value;
    }

    private void SystemEvents_SessionSwitch(object sender, SessionSwitchEventArgs e)
    {
      // A remote connect or disconnect flips the shared session flag and clears the saved
      // position, so the next placement falls back to the bottom-right corner.
      if (e.Reason == SessionSwitchReason.RemoteDisconnect)
      {
        _isRemoteSession = false;
        ViewModel.Position = new Point();
      }

      if (e.Reason == SessionSwitchReason.RemoteConnect)
      {
        _isRemoteSession = true;
        ViewModel.Position = new Point();
      }
    }

    private void Initialize()
    {
      UpdateWindow();

      // A default Size of 0 by 0 means nothing was saved, so the XAML size is kept.
      Width = ViewModel.Size == default(Size) ? Width : ViewModel.Size.Width;
      Height = ViewModel.Size == default(Size) ? Height : ViewModel.Size.Height;

      ScreenName = ViewModel.ScreenName ?? ScreenName;

      // A saved position from a different kind of session is discarded.
      if (SystemInformation.TerminalServerSession != _isRemoteSession)
      {
        ViewModel.Position = new Point();
      }

      // The default corner sits 16 units in from the right and 40 up from the bottom of the work
      // area; for example, right edge 1920 and Width 400 gives Left 1504.
      Left = ViewModel.Position == default(Point) ? SystemParameters.WorkArea.Right - Width - 16 : ViewModel.Position.X;
      Top = ViewModel.Position == default(Point) ? SystemParameters.WorkArea.Bottom - Height - 40 : ViewModel.Position.Y;

      if (!SystemInformation.TerminalServerSession)
      {
        LOG.Debug("Machine is not a remote session.");

        try
        {
          var screen = Screen.FromHandle(RevitMessage.DestinationWindow);

          // The screen counts as switched when Revit's window is on a device other than the saved
          // screen name; with no saved name the name is empty, so it always counts as switched.
          _screenSwitched = screen.DeviceName != _screenDeviceName;
          ScreenName = screen.DeviceName;

          // The saved position is reused only when one exists and Revit is still on the same
          // screen; otherwise the window goes to that screen's corner.
          if (ViewModel.Position != default(Point) && !_screenSwitched)
          {
            Left = ViewModel.Position.X;
            Top = ViewModel.Position.Y;
          }
          else
          {
            // WorkingArea is in physical pixels while Left and Top are in WPF units. With a 150%
            // primary screen, a right edge of 2880 becomes 1920, so a Width of 400 gives Left
            // 1504.
            double scaleFactor = GetWindowsScaling();

            Left = (screen.WorkingArea.Right / scaleFactor) - Width - 16;
            Top = (screen.WorkingArea.Bottom / scaleFactor) - Height - 40;
          }

          LOG.Debug($"Device Name: {screen.DeviceName} | Screen WorkingArea Right: {screen.WorkingArea.Right} | Screen WorkingArea Bottom: {screen.WorkingArea.Bottom}");
          LOG.Debug($"Left: {Left} | Top: {Top}");
        }
        catch (Exception ex)
        {
          LOG.Error(ex);

          // If locating the screen fails, the window uses the primary work area's corner.
          Left = SystemParameters.WorkArea.Right - Width - 16;
          Top = SystemParameters.WorkArea.Bottom - Height - 40;
        }
      }
      else
      {
        LOG.Debug("Machine is connected via remote session.");

        Left = ViewModel.Position == default(Point) ? SystemParameters.WorkArea.Right - Width - 16 : ViewModel.Position.X;
        Top = ViewModel.Position == default(Point) ? SystemParameters.WorkArea.Bottom - Height - 40 : ViewModel.Position.Y;
      }

      // Records the final placement so the properties match the window before any move or resize.
      Position = new Point(Left, Top);
      Size = new Size(Width, Height);
    }

    public static double GetWindowsScaling()
    {
      // Physical pixel width of the primary screen divided by its WPF width, so this gives 1.0 at
      // 100% scaling and 1.5 at 150%; the primary screen's factor is used for every screen.
      return Screen.PrimaryScreen.Bounds.Width / SystemParameters.PrimaryScreenWidth;
    }

    public void UpdateWindow()
    {
      // The title is the selected item's file name, except for harvest content of Project type,
      // which gets AVAIL; with no selection the title is null.
      WindowTitle = !((ViewModel.SelectedListItem?.IsHarvestContent ?? false) && ViewModel.SelectedListItem.FileType == Enums.RevitFileType.Project)
        ? ViewModel.SelectedListItem?.Filename
        : "AVAIL";
    }

    private void ContentModeWindow_LocationChanged(object sender, System.EventArgs e)
    {
      var window = sender as ContentModeWindow;
      window.Position = new Point(window.Left, window.Top);
      window.Size = new Size(window.Width, window.Height);
    }

    private void ContentModeWindow_SizeChanged(object sender, SizeChangedEventArgs e)
    {
      var window = sender as ContentModeWindow;
      window.Position = new Point(window.Left, window.Top);
      window.Size = e.NewSize;
    }

    private void ContentModeWindow_Loaded(object sender, RoutedEventArgs e)
    {
      HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
      // Switches only this window's render target to software rendering.
      source.CompositionTarget.RenderMode = RenderMode.SoftwareOnly;

      var parentWindow = HwndSource.FromHwnd(_mainWindowHandle).RootVisual as Window;
      // Gives focus back to Revit's main window once this window has loaded.
      parentWindow.Activate();
    }

    /// <summary>
    /// Right edge of the screen's working area in WPF units, the same conversion Initialize applies
    /// before subtracting the window width.
    /// </summary>
    public double GetWorkAreaWidth(Screen screen, double scaleFactor)
    {
      return (screen.WorkingArea.Right / scaleFactor);
    }

    public double GetWorkAreaHeight(Screen screen, double scaleFactor)
    {
      return screen.WorkingArea.Bottom / scaleFactor;
    }
  }
}
