using AVAIL.Infrastructure.Interfaces;
using Avail.UI.ViewModels;

namespace Avail.UI.Lenses
{
    /// <summary>
    /// A hosted page (e.g. the manage portal) shown at the view model's address, with the user's
    /// token and the view model's lens context.
    /// </summary>
    public class DefaultBrowser : TokenBrowserBase
    {
        private readonly DefaultBrowserViewModel _viewModel;

        public DefaultBrowser(ILoginService loginService, IAccessTokenProvider accessTokenProvider, DefaultBrowserViewModel viewModel)
            : base(accessTokenProvider)
        {
            _viewModel = viewModel;
        }

        protected override string Address => _viewModel.Address;

        protected override object Context => _viewModel.LensContext;
    }
}
