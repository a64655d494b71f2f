/*
 * Wraps a WebView2 control and builds its browser environment with a data folder chosen per user.
 * Once the core is ready, it hooks the download, new-window, navigation and full-screen events.
 * Each download is held until a save dialog either picks a target path or cancels it. When the
 * page enters full screen, the hosting content control moves out of its grid into a borderless
 * maximized window and moves back when that window closes. After each navigation a script sets a
 * white page background and pauses all media.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Avail.UI.Converters;
using Avail.UI.Extensions;
using AVAIL.Infrastructure.Utility;
using Common.Logging;
using Hydrogen.Net.Services;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using Application = System.Windows.Application;
using Avail.UI.Views;

namespace Avail.UI.Controls.Web
{
  public class WebViewWrapper
  {
    /// <summary>
    /// Every member works through this control's CoreWebView2, which stays null until Initialize
    /// has completed.
    /// </summary>
    private readonly WebView2 _webView;

    public WebView2 WebView => _webView;

    #region

    public WebViewWrapper(object dataContext)
    {
      // NaN sizes with stretch alignment let the control fill its container, and the data context
      // lets bindings added by SetBinding resolve.
      _webView = new WebView2
      {
        Height = double.NaN,
        Width = double.NaN,
        Margin = new Thickness(0),
        HorizontalAlignment = HorizontalAlignment.Stretch,
        VerticalAlignment = VerticalAlignment.Stretch,
        DataContext = dataContext
      };

      // Subscribed before Initialize runs, so the completion event that attaches the remaining
      // handlers is not missed.
      _webView.CoreWebView2InitializationCompleted += WebView_CoreWebView2InitializationCompleted;
    }

    public async void Initialize()
    {
      // The local user id is passed as the last path argument, so different users get different
      // browser data folders.
      var tempFolder = AVAIL.Infrastructure.Utility.Environment.AvailAppData("WebView2", "Cache", ApplicationContext.LocalCredentials.AvailUserId.ToString());
      // Media starts only after a user gesture, and single sign-on may use the OS primary account.
      var options =
        new CoreWebView2EnvironmentOptions(
          additionalBrowserArguments: "--autoplay-policy=user-gesture-required",
          allowSingleSignOnUsingOSPrimaryAccount: true);
      var environment = await CoreWebView2Environment.CreateAsync(userDataFolder: tempFolder, options: options);
      // When this completes, CoreWebView2InitializationCompleted is raised and the handler below
      // wires up the core events.
      await _webView.EnsureCoreWebView2Async(environment);
    }

    #endregion

    public void SetBinding(string propertyName)
    {
      // The property's value passes through CefPathConverter before it reaches WebView2.Source.
      var binding = new Binding(propertyName) { Converter = new CefPathConverter() };
      BindingOperations.SetBinding(_webView, WebView2.SourceProperty, binding);
    }

    /// <summary>
    /// Forces a light color scheme and hooks the core events, so none of the handlers below run
    /// before this point.
    /// </summary>
    private void WebView_CoreWebView2InitializationCompleted(object sender, CoreWebView2InitializationCompletedEventArgs e)
    {
      _webView.CoreWebView2.Profile.PreferredColorScheme = CoreWebView2PreferredColorScheme.Light;
      _webView.CoreWebView2.NewWindowRequested += CoreWebView2_NewWindowRequested;
      _webView.CoreWebView2.NavigationCompleted += CoreWebView2_NavigationCompleted;
      _webView.CoreWebView2.ContainsFullScreenElementChanged += CoreWebView2_ContainsFullScreenElementChanged;
      _webView.CoreWebView2.DownloadStarting += CoreWebView2_DownloadStarting;
    }

    private void CoreWebView2_DownloadStarting(object sender, CoreWebView2DownloadStartingEventArgs e)
    {
      try
      {
        // The deferral holds the download open until the posted callback sets a path or cancels,
        // and disposing it through the using block releases the download.
        var deferral = e.GetDeferral();
        var resultFilePath = e.DownloadOperation.ResultFilePath;
        // Posting lets this handler return before the modal dialog opens on the current
        // synchronization context.
        SynchronizationContext.Current.Post(_ =>
        {
          using (deferral)
          {
            var dialog = new System.Windows.Forms.SaveFileDialog
            {
              Title = "Save as...",
              InitialDirectory = Path.GetDirectoryName(resultFilePath),
              FileName = Path.GetFileName(resultFilePath),
              DefaultExt = Path.GetExtension(resultFilePath),
              ValidateNames = true,
              Filter = "All Files (*.*)|*.*"
            };

            // OK keeps the user's chosen path, and any other result cancels the download.
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
              e.ResultFilePath = dialog.FileName;
            }
            else
            {
              e.Cancel = true;
            }
          }
        }, null);
      }
      catch (Exception exception)
      {
        // Only failures while taking the deferral or posting are logged here, because exceptions
        // inside the posted callback happen later.
        LOG.Error(exception);
      }
    }

    /// <summary>
    /// Holds the full-screen window while it is open and is null otherwise.
    /// </summary>
    private FullScreenWindow View { get; set; }

    /// <summary>
    /// The grid the content control was taken from, which it is restored into on close.
    /// </summary>
    private Grid _previousFullScreenControl;

    private bool _fullScreen;
       
    /// <summary>
    /// Setting true moves the browser's content control into a new full-screen window, and setting
    /// false closes that window.
    /// </summary>
    public bool FullScreen {
      get
      {
        return _fullScreen;
      }
      set
      {
        _fullScreen = value;
        if (value)
        {
          try
          {
            // The whole parent ContentControl moves, not the WebView2 alone.
            ContentControl control = _webView.Parent as ContentControl;
            _previousFullScreenControl = control.FindParent<Grid>();
            _previousFullScreenControl.Children.Remove(control);
            var mainWindowToShow = Application.Current.MainWindow;
            // If the content lives in a secondary window, that window becomes the owner and is
            // minimized while full screen lasts.
            if (!_previousFullScreenControl.IsDescendantOf(Application.Current.MainWindow))
            {
              mainWindowToShow = _previousFullScreenControl.FindParent<Window>();
              mainWindowToShow.WindowState = WindowState.Minimized;
            }
            View = new FullScreenWindow()
            {
              WindowState = System.Windows.WindowState.Maximized,
              WindowStyle = System.Windows.WindowStyle.None,
              WindowStartupLocation = WindowStartupLocation.CenterOwner,
              Owner = mainWindowToShow
            };

            // Runs on every close, including the false branch of this setter, and puts the content
            // back into its original grid and restores the secondary window.
            View.Closing += (object sender, System.ComponentModel.CancelEventArgs args) =>
            {
              try
              {
                var innerControl = View.FullScreenContentGrid.Children[0] as ContentControl;
                View.FullScreenContentGrid.Children.Remove(innerControl);
                _previousFullScreenControl.Children.Add(innerControl);
                if (!_previousFullScreenControl.IsDescendantOf(Application.Current.MainWindow))
                {
                  Window mainWindow = _previousFullScreenControl.FindParent<Window>();
                  mainWindow.WindowState = System.Windows.WindowState.Normal;
                }
              }
              catch (Exception ex)
              {
                LOG.Error(ex);
              }
            };

            // Copying the data context keeps the moved control's bindings resolving inside the new
            // window.
            View.FullScreenContentGrid.DataContext = _previousFullScreenControl.DataContext;
            View.FullScreenContentGrid.Children.Add(control);

            View.Show();
            View.Activate();
            // Focus goes to the browser so keyboard input reaches the page, and the console line
            // reports whether Focus succeeded.
            var result = _webView.Focus();
            _webView.MoveFocus(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.First));
            Console.WriteLine($"FullScreen got focus? = {result}");
          }
          catch (Exception ex)
          {
            LOG.Error(ex);
          }
        }
        else
        {
          // Close raises the Closing handler above, which returns the content before View is
          // cleared.
          View?.Close();
          View = null;
        }
      }
    }

    private void CoreWebView2_ContainsFullScreenElementChanged(object sender, object e)
    {
      // Routes the page's own requests to enter or leave full screen through the FullScreen
      // setter.
      FullScreen = _webView.CoreWebView2.ContainsFullScreenElement;
    }

    private void CoreWebView2_NewWindowRequested(object sender, CoreWebView2NewWindowRequestedEventArgs e)
    {
      // Links to the two listed hosts go to the OS as a custom link built by GetLinkUrl, and all
      // other links load in this same view. Setting Handled stops WebView2 from opening its own
      // window.
      if(e.Uri.StartsWith("https://open.maker.example/", System.StringComparison.InvariantCultureIgnoreCase) || 
          e.Uri.StartsWith("https://opendev.maker.example/", System.StringComparison.InvariantCultureIgnoreCase))
      {
        Process.Start(GetLinkUrl(e.Uri));
      }
      else
      {
        _webView.CoreWebView2.Navigate(e.Uri);
      }
      e.Handled = true;
    }

    private async void CoreWebView2_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
    {      
       // Runs after every navigation: the background is set first, then playing media is paused.
       await SetBackground();
       await Pause();
    }

    private static string GetGuid(string line)
    {
      // Matches 32 hex digits grouped 8-4-4-4-12, with optional hyphens and an optional
      // surrounding brace or parenthesis; null means there was no match.
      var match = Regex.Match(line, "[{(]?[0-9A-Fa-f]{8}[-]?([0-9A-Fa-f]{4}[-]?){3}[0-9A-Fa-f]{12}[)}]?");
      if (!match.Success) return null;
      return match.Value;
    }

    private static string GetLinkUrl(string url)
    {
      var guid = GetGuid(url);
      // Any occurrence of "dev" in the URL picks the first name. A found GUID is appended after a
      // colon, and otherwise the bare name is returned.
      var site = url.Contains("dev") ? "availdev" : "priravio";
      site = !string.IsNullOrEmpty(guid) ? $"{site}:{guid}" : site;
      return site;
    }

    #region

    /// <summary>
    /// Script errors, including a call made before initialization, are swallowed.
    /// </summary>
    public async Task SetBackground()
    {
      try
      {
        await _webView.CoreWebView2.ExecuteScriptAsync("document.body.style.backgroundColor = \"#ffffff\";");        
      }
      catch
      {
        // ignored
      }
    }
    
    public void ResetBrowser()
    {
      try
      {
        // Loads an empty page, and does nothing if the core is not yet created.
        _webView.CoreWebView2?.NavigateToString("<html><head></head><body></body></html>");
      }
      catch
      {
        // ignored
      }
    }
    
    protected static readonly ILog LOG = LogManager.GetLogger("Priravio.UI");

    public async Task Pause()
    {
      try
      {
        // Before initialization the awaited task is null, and the resulting exception is absorbed
        // by the empty catch.
        await _webView.CoreWebView2?.ExecuteScriptAsync("document.querySelectorAll('video, audio').forEach(mediaElement => mediaElement.pause());");
      }
      catch
      {
        // ignored
      }
    }

    /// <summary>
    /// Starts every video and audio element on the page, under the same error handling as Pause.
    /// </summary>
    public async Task Play()
    {
      try
      {
        await _webView.CoreWebView2?.ExecuteScriptAsync(
  "document.querySelectorAll('video, audio').forEach(mediaElement => mediaElement.play())");
      }
      catch
      {
        // ignored
      }
    }

    public void ShowDevTools()
    {
      // Unlike the media methods, this uses CoreWebView2 with no null check, so Initialize must
      // have completed first.
      _webView.CoreWebView2.OpenDevToolsWindow();
    }

    public void Dispose()
    {
      
    }

    #endregion
    
  }
}
