using AVAIL.Infrastructure.Interfaces;
using Avail.UI.ViewModels;

namespace Avail.UI.Lenses
{
    /// <summary>
    /// A hosted page (e.g. the manage portal) shown at the view model's address.
    /// </summary>
    public class DefaultBrowser : TokenBrowserBase
    {
        private readonly DefaultBrowserViewModel _viewModel;

        public DefaultBrowser(ILoginService loginService, IAccessTokenProvider accessTokenProvider, DefaultBrowserViewModel viewModel)
        {
            _viewModel = viewModel;
        }

        protected override string Address => _viewModel.Address;
    }
}
