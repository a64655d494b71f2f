using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Common.Logging;
using Hydrogen.Net.Services;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using Newtonsoft.Json;

namespace Avail.UI.Lenses
{
    /// <summary>
    /// A web page hosted in the app that works for the signed-in user: after each navigation the
    /// page receives a web message {"type":"context", "accessToken", "context", "content"}; the page
    /// may answer {"type":"canClose","value":bool} and {"type":"refresh"}.
    /// </summary>
    public abstract class TokenBrowserBase : UserControl
    {
        protected static readonly ILog LOG = LogManager.GetLogger("Avail.UI");

        private readonly IAccessTokenProvider _accessTokenProvider;
        private bool _isInitialized;

        protected TokenBrowserBase(IAccessTokenProvider accessTokenProvider)
        {
            _accessTokenProvider = accessTokenProvider;
            WebView = new WebView2
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch
            };
            Content = WebView;
            Loaded += OnLoaded;
        }

        protected WebView2 WebView { get; private set; }

        /// <summary>
        /// False while the page reports unsaved work; the side panel then asks before closing.
        /// </summary>
        public bool CanClose { get; private set; } = true;

        protected abstract string Address { get; }

        protected abstract object Context { get; }

        protected virtual object SelectedContent => null;

        protected virtual void OnDocumentLoaded()
        {
        }

        protected virtual void OnRefreshRequested()
        {
        }

        /// <summary>
        /// The cache folder is per user id, as for the other hosted pages.
        /// </summary>
        private async void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (_isInitialized || WebView == null)
            {
                return;
            }
            _isInitialized = true;
            try
            {
                var cacheFolder = AVAIL.Infrastructure.Utility.Environment.AvailAppData("WebView2", "Cache", ApplicationContext.LocalCredentials.AvailUserId.ToString());
                var environment = await CoreWebView2Environment.CreateAsync(userDataFolder: cacheFolder);
                await WebView.EnsureCoreWebView2Async(environment);
                WebView.CoreWebView2.NavigationCompleted += CoreWebView2_NavigationCompleted;
                WebView.CoreWebView2.WebMessageReceived += CoreWebView2_WebMessageReceived;
                if (!string.IsNullOrEmpty(Address))
                {
                    WebView.CoreWebView2.Navigate(Address);
                }
            }
            catch (Exception ex)
            {
                LOG.Error("Failed to start the browser - ERROR ", ex);
            }
        }

        private async void CoreWebView2_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            OnDocumentLoaded();
            await SendContextAsync();
        }

        private void CoreWebView2_WebMessageReceived(object sender, CoreWebView2WebMessageReceivedEventArgs e)
        {
            try
            {
                var message = JsonConvert.DeserializeObject<Dictionary<string, object>>(e.WebMessageAsJson);
                if (message == null || !message.TryGetValue("type", out var type))
                {
                    return;
                }
                switch (type?.ToString())
                {
                    case "canClose":
                        CanClose = message.TryGetValue("value", out var value) && Convert.ToBoolean(value);
                        break;
                    case "refresh":
                        OnRefreshRequested();
                        break;
                }
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
        }

        /// <summary>
        /// Sends the token, the context and the selected content to the page.
        /// </summary>
        protected async Task SendContextAsync()
        {
            try
            {
                if (WebView.CoreWebView2 == null)
                {
                    return;
                }
                var token = await _accessTokenProvider.GetAccessTokenAsync();
                var message = JsonConvert.SerializeObject(new Dictionary<string, object>
                {
                    { "type", "context" },
                    { "accessToken", token },
                    { "context", Context },
                    { "content", SelectedContent }
                });
                WebView.CoreWebView2.PostWebMessageAsJson(message);
            }
            catch (Exception ex)
            {
                LOG.Error("Failed to send the context to the page - ERROR ", ex);
            }
        }

        public void LaunchDevTools()
        {
            WebView?.CoreWebView2?.OpenDevToolsWindow();
        }

        public void DisposeBrowser()
        {
            Loaded -= OnLoaded;
            Content = null;
            WebView?.Dispose();
            WebView = null;
        }
    }
}
