/*
 * Runs an OpenID Connect sign-in or sign-out in a WPF WebView2 control for IdentityModel's
 * OidcClient. Initialize creates the WebView2 environment with a cache folder under app data. That
 * raises the initialization event, which sets a light color scheme and attaches the navigation
 * handlers. InvokeAsync navigates to the start URL and waits on a completion source. That source
 * is completed by redirect detection in NavigationStarting, by the cancellation token, or by an
 * AuthenticationStatusCancelEvent. The completion source, result and token are static, so every
 * instance shares them and each InvokeAsync call overwrites them.
 */
#region

using System;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using AVAIL.Infrastructure.Utility;
using AVAIL.Infrastructure.Events;
using Hydrogen.Net.Core.Events;
using Common.Logging;
using IdentityModel.OidcClient.Browser;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using Environment = AVAIL.Infrastructure.Utility.Environment;

#endregion

namespace Avail.UI.Views
{
    public class CefLoginBrowser : IBrowser
    {
        #region Constructors

        public CefLoginBrowser()
        {
            // NaN width and height leave the size automatic, so with stretch alignment the control
            // fills its host.
            Browser = new WebView2
            {
                Height = double.NaN,
                Width = double.NaN,
                Margin = new Thickness(0),
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch
            };

            // The navigation handlers are attached only inside this handler. Without it, redirects
            // would go unnoticed and InvokeAsync would wait until it is cancelled.
            Browser.CoreWebView2InitializationCompleted += WebView_CoreWebView2InitializationCompleted;
            EventAggregator.GetEvent<AuthenticationStatusCancelEvent>().Subscribe(LoginCancelHandler);
        }

        #endregion
        #region Public Methods

        public async Task Initialize()
        {
            var env = await CoreWebView2Environment.CreateAsync(userDataFolder: Environment.AvailAppData("WebView2", "Cache"));
            await Browser.EnsureCoreWebView2Async(env);
        }

        public async Task<BrowserResult> InvokeAsync(BrowserOptions options, CancellationToken cancellationToken)
        {
            // Cache options and cancellation token
            _options = options;
            _cancellationToken = cancellationToken;
            // This default is what gets returned when the token is already cancelled.
            _result = new BrowserResult { ResultType = BrowserResultType.UserCancel };

            if (cancellationToken.IsCancellationRequested)
            {
                return _result; // the cancellation has been requested, no navigation to identity provider is necessary
            }

            Browser.Source = new Uri(_options.StartUrl);

            _tcs = new TaskCompletionSource<BrowserResult>();
            // A start URL containing "logout" completes the task with Success at once. The
            // navigation set above still proceeds, but nothing waits for a redirect.
            if (_options.StartUrl.Contains("logout"))
            {
                // Complete login task
                var cef = new BrowserResult { ResultType = BrowserResultType.Success };
                _tcs.TrySetResult(cef);

                // CoreWebView2 stays null until Initialize has finished, and then the cookies are
                // left in place.
                var cookieManager = Browser.CoreWebView2?.CookieManager;
                if (cookieManager != null && _options != null)
                {
                    var identityProviderDomain = new Uri(_options.StartUrl).GetLeftPart(UriPartial.Authority);
                    var cookies = await cookieManager.GetCookiesAsync(identityProviderDomain);

                    foreach (var cookie in cookies)
                    {
                        cookieManager.DeleteCookie(cookie);
                    }
                }
                else
                {
                    LOG.Debug("GlobalCookieManager is null (not yet initialized).");
                }
            }

            // The local copy ties the cancellation callback to this call's completion source, even
            // if a later call replaces the static field. The using removes the registration once
            // the task finishes.
            var tcs = _tcs;
            using (cancellationToken.Register(() => tcs.TrySetCanceled(cancellationToken)))
            {
                return await tcs.Task;
            }
        }

        private void WebView_CoreWebView2InitializationCompleted(object sender, CoreWebView2InitializationCompletedEventArgs e)
        {
            // This method is called after WebView2.EnsureCoreWebView2Async() but before navigation is loaded.
            // we want to use light mode for the login page
            Browser.CoreWebView2.Profile.PreferredColorScheme = CoreWebView2PreferredColorScheme.Light;
            Browser.CoreWebView2.NavigationStarting += CoreWebView2_NavigationStarting;
            Browser.CoreWebView2.NavigationCompleted += CoreWebView2_NavigationCompleted;
        }

        public void ShowDevTools() => Browser.CoreWebView2.OpenDevToolsWindow();

        public void Dispose() => Browser.Dispose();

        #endregion

        #region Properties, Indexers

        public WebView2 Browser { get; private set; }

        #endregion

        #region Methods

        private void CoreWebView2_NavigationStarting(object sender, CoreWebView2NavigationStartingEventArgs e)
        {
            // Only navigations whose URL begins with the configured EndUrl are inspected, and all
            // others load normally.
            if (!BrowserIsNavigatingToRedirectUri(e.Uri)) return;

            string result = GetResponseDataFromFormPostPage(e.Uri);

            // A redirect without a code leaves the task pending, so it then ends only through
            // cancellation.
            if (string.IsNullOrEmpty(result)) return;

            _result = new BrowserResult
            {
                ResultType = BrowserResultType.Success,
                Response = result
            };
            _tcs.TrySetResult(_result);
        }
        private async void CoreWebView2_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            // Avoids dark background scroll issues on the home page.
            try
            {
                // Script failures are swallowed so no exception escapes this async void handler.
                await Browser.CoreWebView2.ExecuteScriptAsync("document.body.style.overflow = 'hidden'");
            }
            catch { }
        }
        // Handle Login Closing From Un-Authenticated
        private void LoginCancelHandler() => _tcs?.TrySetCanceled(_cancellationToken);

        private bool BrowserIsNavigatingToRedirectUri(string uri)
        {
            // Before the first InvokeAsync there is no EndUrl, so no navigation counts as a
            // redirect.
            if (_options == null) return false;
            return uri.StartsWith(_options.EndUrl);
        }

        private string GetResponseDataFromFormPostPage(string url)
        {
            var result = string.Empty;

            var uri = new Uri(url);
            var query = System.Web.HttpUtility.ParseQueryString(uri.Query
                .Trim('#'));

            var code = query.Get("code");
            if (!string.IsNullOrEmpty(code))
            {
                result += "?code=" + code;
                result += "&state=" + query.Get("state");
                result += "&id_token=" + query.Get("id_token");
            }

            return result;
        }

        #endregion
        #region Fields

        private static BrowserResult _result;
        private BrowserOptions _options;
        private static CancellationToken _cancellationToken;
        private static TaskCompletionSource<BrowserResult> _tcs;
        protected static readonly ILog LOG = LogManager.GetLogger("Avail.UI");
        #endregion
    }
}
