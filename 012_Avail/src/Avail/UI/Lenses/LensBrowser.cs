using System;
using System.ComponentModel;
using AVAIL.Infrastructure.Interfaces;
using Avail.UI.ViewModels;

namespace Avail.UI.Lenses
{
    /// <summary>
    /// The browser of a lens side panel item: shows the lens page for the item's channel or
    /// palette and sends it the selected content as it changes.
    /// </summary>
    public class LensBrowser : TokenBrowserBase
    {
        private readonly LensSidePanelItemViewModel _item;

        public LensBrowser(ILoginService loginService, IAccessTokenProvider accessTokenProvider, LensSidePanelItemViewModel item)
            : base(accessTokenProvider)
        {
            _item = item;
            _item.IsBusy = true;
            _item.PropertyChanged += Item_PropertyChanged;
        }

        protected override string Address => _item.Address;

        protected override object Context => _item.LensContext;

        protected override object SelectedContent => _item.LensContent;

        protected override void OnDocumentLoaded()
        {
            _item.OnDocumentLoaded(this, EventArgs.Empty);
        }

        protected override void OnRefreshRequested()
        {
            _item.OnRequestRefresh(this, EventArgs.Empty);
        }

        private async void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(LensSidePanelItemViewModel.LensContent))
            {
                await SendContextAsync();
            }
        }
    }
}
