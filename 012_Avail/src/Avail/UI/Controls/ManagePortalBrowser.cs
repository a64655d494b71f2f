using System;
using System.Threading.Tasks;
using Hydrogen.Net.Services;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;

namespace Avail.UI.Controls
{
    /// <summary>
    /// The embedded browser the manage portal page is shown in. Its cache lives in the user's
    /// application data, one folder per user.
    /// </summary>
    public class ManagePortalBrowser
    {
        public ManagePortalBrowser()
        {
            Browser = new WebView2();
        }

        public WebView2 Browser { get; }

        public async Task Initialize()
        {
            var userDataFolder = AVAIL.Infrastructure.Utility.Environment.AvailAppData("WebView2", "ManagePortal", ApplicationContext.LocalCredentials.AvailUserId.ToString());
            var environment = await CoreWebView2Environment.CreateAsync(userDataFolder: userDataFolder);
            await Browser.EnsureCoreWebView2Async(environment);
        }

        public void Navigate(Uri uri)
        {
            Browser.Source = uri;
        }
    }
}
