using System;
using AVAIL.Infrastructure.Interfaces;
using Avail.UI.ViewModels;

namespace Avail.UI.Lenses
{
    /// <summary>
    /// The browser of a lens side panel item: shows the lens page for the item's channel or
    /// palette.
    /// </summary>
    public class LensBrowser : TokenBrowserBase
    {
        private readonly LensSidePanelItemViewModel _item;

        public LensBrowser(ILoginService loginService, IAccessTokenProvider accessTokenProvider, LensSidePanelItemViewModel item)
        {
            _item = item;
            _item.IsBusy = true;
        }

        protected override string Address => _item.Address;

        protected override void OnDocumentLoaded()
        {
            _item.OnDocumentLoaded(this, EventArgs.Empty);
        }
    }
}
