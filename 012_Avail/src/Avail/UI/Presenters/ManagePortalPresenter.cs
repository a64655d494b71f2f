using System;
using System.Configuration;
using Avail.UI.Controls;
using Avail.UI.ViewModels;
using Avail.UI.Views;
using AVAIL.Infrastructure.Interfaces;

namespace Avail.UI.Presenters
{
    /// <summary>
    /// The manage portal (full view): the plan's web portal in an embedded browser.
    /// </summary>
    public class ManagePortalPresenter : PresenterBase<ManagePortalView, ManagePortalViewModel>
    {
        private const string MANAGE_PORTAL_URL = "ManagePortalUrl";

        public ManagePortalPresenter(IErrorCodeMapService errorCodeMapService) : base(errorCodeMapService)
        {
            OnInitialize();
            ViewModel.Address = ConfigurationManager.AppSettings[MANAGE_PORTAL_URL];
        }

        /// <summary>
        /// The browser is made once, when the view is first shown.
        /// </summary>
        public override async void OnLoad()
        {
            base.OnLoad();
            try
            {
                if (View.Browser == null)
                {
                    View.Browser = new ManagePortalBrowser();
                    View.browserContainer.Content = View.Browser.Browser;
                    await View.Browser.Initialize();
                }
                if (!string.IsNullOrEmpty(ViewModel.Address))
                {
                    View.Browser.Navigate(new Uri(ViewModel.Address));
                }
            }
            catch (Exception e)
            {
                LOG.Error("Failed to open the manage portal - ERROR ", e);
            }
        }
    }
}
