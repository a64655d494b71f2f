using System;
using System.Collections.Generic;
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
    /// A web page hosted in the app. The page may post {"type":"canClose","value":bool}.
    /// </summary>
    public abstract class TokenBrowserBase : UserControl
    {
        protected static readonly ILog LOG = LogManager.GetLogger("Avail.UI");

        private bool _isInitialized;

        protected TokenBrowserBase()
        {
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

        protected virtual void OnDocumentLoaded()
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

        private void CoreWebView2_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            OnDocumentLoaded();
        }

        private void CoreWebView2_WebMessageReceived(object sender, CoreWebView2WebMessageReceivedEventArgs e)
        {
            try
            {
                var message = JsonConvert.DeserializeObject<Dictionary<string, object>>(e.WebMessageAsJson);
                if (message != null && message.TryGetValue("type", out var type) && type?.ToString() == "canClose")
                {
                    CanClose = message.TryGetValue("value", out var value) && Convert.ToBoolean(value);
                }
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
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
