/*
 * Holds the address and the preview control for a browser view. The constructor stores the login
 * service, wraps it in an AccessTokenProvider and records the address. It then calls SetControl,
 * which builds a DefaultBrowser from both services and this view model, and publishes it as
 * PreviewContentControl.
 */
using AVAIL.Infrastructure.Interfaces;
using Avail.UI.Controls;
using Avail.UI.Lenses;

namespace Avail.UI.ViewModels
{
    public class DefaultBrowserViewModel : ViewModelBase
    {
        #region Fields

        private string _address;
        private object _previewContentControl;
        private DefaultBrowser _browser;
        private readonly IAccessTokenProvider _accessTokenProvider;
        private readonly ILoginService _loginService;

        #endregion


        #region Properties

        public string Address
        {
            get => _address;
            set => Set(ref _address, value, "Address");
        }

        public object PreviewContentControl
        {
            get => _previewContentControl;
            set => Set(ref _previewContentControl, value, "PreviewContentControl");
        }

        public LensContext LensContext { get; set; } = new LensContext();
        #endregion

        #region Constructor
        public DefaultBrowserViewModel(ILoginService loginService, string address)
        {
            
            _loginService = loginService;

            _accessTokenProvider = new AccessTokenProvider(loginService);

            _address = address;

            // This must run after _loginService and _accessTokenProvider are assigned, because the
            // browser is built from them.
            SetControl();
        }
        #endregion

        #region Private Methods
        private void SetControl()
        {
            // The browser is created only once; later calls reuse the same instance.
            if (_browser == null)
            {
                _browser = new DefaultBrowser(_loginService, _accessTokenProvider, this);
            }

            // The field is set directly, bypassing Set, so the notification below is what lets
            // bindings see the new control.
            _previewContentControl = _browser;
            NotifyPropertyChanged("PreviewContentControl");

        }
        #endregion
    }
}
