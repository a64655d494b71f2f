/*
 * Drives sign-in and sign-out for the login view: it registers four commands and routes them to
 * Login, Logout and Restart flows through the injected login service. It also shows the error,
 * upgrade and EULA windows. PersistentLogin attempts a silent refresh at start-up, checks login
 * authorization and publishes the authentication-change event on success, and returns whether the
 * persist-credentials step should follow. Interactive login swaps the browser container content,
 * awaits the login service, and on a first login subscribes to channel groups taken from saved
 * subscription state. The view model's busy flag and the EULA command's enablement are set and
 * cleared together around each interactive login.
 */
using Avail.UI.Commands;
using Avail.UI.UserSettings;
using Avail.UI.Services;
using Avail.UI.Views;
using Hydrogen.Net.Core.Authorization;
using Hydrogen.Net.Core.Events;
using Hydrogen.Net.Core.Models;
using Hydrogen.Net.Services;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using AVAIL.Infrastructure;
using AVAIL.Infrastructure.Events;
using AVAIL.Infrastructure.Interfaces;
using System.Security.Principal;
using Application = System.Windows.Application;

namespace Avail.UI.Presenters
{
    public class LoginPresenter : PresenterBase<LoginFullView, ViewModels.LoginViewModel>
    {
        private readonly ILoginService _loginService;
        private readonly IChannelService _channelService;
        private readonly IAuthorizationService _authorizationService;
        /// <summary>
        /// Gates the EULA command; SetBusy clears it and SetNotBusy restores it, so the terms
        /// window cannot be opened while a login is in progress.
        /// </summary>
        private bool _canDisplayEULA = true;

        ICommand _loginCommand;
        ICommand _logoutCommand;
        ICommand _displayEULACommand;
        ICommand _restartLoginCommand;

        /// <summary>
        /// These two fields are read and written only by ExpiredTokenHandler.
        /// </summary>
        private bool handled = false;
        private int queueTracker = 0;

        public LoginPresenter(
            IErrorCodeMapService errorCodeMapService,
            ILoginService loginService,
            IChannelService channelService,
            IAuthorizationService authorizationService)
            : base(errorCodeMapService)
        {
            _loginService = loginService;
            _channelService = channelService;
            _authorizationService = authorizationService;
            // OnInitialize runs here, after the services are assigned, because the expired-token
            // subscription and OnLoad both depend on them.
            OnInitialize();
        }

        public override void OnInitialize()
        {
            base.OnInitialize();
            EventAggregator.GetEvent<ContentEvents.ExpiredToken>().Subscribe(ExpiredTokenHandler);

            OnLoad();
        }

        /// <summary>
        /// Being async void, OnLoad returns to OnInitialize before the browser finishes
        /// initializing; base.OnLoad runs only after Initialize completes.
        /// </summary>
        public override async void OnLoad()
        {
            // The browser is created once per view and then reused by Login and Logout, which both
            // dereference View.Browser.
            if (View.Browser == null)
            {
                View.Browser = new CefLoginBrowser();
                await View.Browser.Initialize();
            }

            base.OnLoad();
        }

        public override void OnUnload()
        {
            base.OnUnload();
        }

        /// <summary>
        /// Each registered instance is kept in a field so UnregisterCommands can hand back the same
        /// object it registered.
        /// </summary>
        public override void RegisterCommands()
        {
            _loginCommand = LoginCommands.LoginCommand.Register(
                new CancellableCommandEx<CancellationToken>(
                OnLogin,
                CanLogin)
            );

            _logoutCommand = LoginCommands.LogoutCommand.Register(
                new CancellableCommandEx<CancellationToken>(
                OnLogout,
                CanLogout)
            );

            _displayEULACommand = LoginCommands.DisplayEULACommand.Register(
                new RelayCommand(DisplayEULA,
                    CanDisplayEULA)
            );

            _restartLoginCommand = LoginCommands.RestartLoginCommand.Register(
                new CancellableCommandEx<CancellationToken>(
                OnRestart,
                CanRestart)
            );
        }

        public override void UnregisterCommands()
        {
            LoginCommands.LoginCommand.Unregister(_loginCommand);
            LoginCommands.LogoutCommand.Unregister(_logoutCommand);
            LoginCommands.DisplayEULACommand.Unregister(_displayEULACommand);
            LoginCommands.RestartLoginCommand.Unregister(_restartLoginCommand);
        }

        private bool CanDisplayEULA() => _canDisplayEULA;

        private bool CanLogin() => true;

        /// <summary>
        /// Logout availability is left entirely to the login service's own state.
        /// </summary>
        private bool CanLogout() => _loginService.CanLogout;

        private bool CanRestart() => true;

        /// <summary>
        /// Persisted login. Doesn't use a cancellationtoken.
        /// </summary>
        public async Task<bool> PersistentLogin()
        {
            // Setting the app domain's thread principal before the refresh means threads created
            // later in this domain default to that principal.
            AppDomain.CurrentDomain.SetThreadPrincipal(CurrentPrincipalFacade.Instance);

            var rval = false;
            bool postApplicationShutdown = false;
            ICallStatus status = await _loginService.RefreshAsync();

            // A null status from the refresh is treated as a failure.
            bool success = status?.Success ?? false;

            // Authorization is evaluated only after a successful refresh, because &&
            // short-circuits. A denied result, with or without an upgrade alert, marks the app for
            // shutdown; the shutdown itself is deferred until the rest of this method has run.
            if (
                success &&
                !ShowUpgradeAlert(
                    await _authorizationService.AuthorizeAsync(AuthorizeActivities.Login,
                        new UseApplicationAuthArgs()
                        {
                            Credentials = ApplicationContext.LocalCredentials
                        })))
            {
                postApplicationShutdown = true;
            }

            if (success)
            {
                // auth change event subsequently propagates through dependent components:
                EventAggregator.GetEvent<AuthenticationStatusChangeEvent>().Publish(
                    new AuthenticationStatusChangeEventArgs());

                // Calculate return value whether app start-up should proceed to persist credentials interface.
                // This is triggered by either absence of persisted settings or persist credentials has been set previously.
                rval = (Properties.Settings.Default.IsFirstLogin || ApplicationContext.LocalCredentials.IsPersistingLogin)
                    && ApplicationContext.LocalCredentials.IsAuthenticated;
            }
            else
            {
                // The error alert appears only for a non-null status carrying a real error code;
                // LaunchLoginErrorAlert additionally suppresses user cancellations.
                if (status != null && status.ErrorCode != AvailErrorCodes.NoError) LaunchLoginErrorAlert(status);

                // Without its own login, the service leaves the login view with no way for the
                // user to cancel out of it.
                if (!_loginService.HasOwnLogin)
                {
                    rval = false;
                    ViewModel.CanCancelLogin = false;
                }
            }
            // Shutdown is requested only after the success event has been published; the splash
            // screen is still closed, and the result is still returned.
            if (postApplicationShutdown) Application.Current.Shutdown();
            if (SplashScreenPresenter.SplashView.IsVisible) SplashScreenPresenter.CloseDialog();
            return rval;
        }

        /// <summary>
        /// A dynamic command for restarting Login.
        /// </summary>
        private async Task OnRestart(CancellationToken ct = default(CancellationToken))
        {
            // Both OnRestart and OnLogin wrap Login and log any exception, so failures never
            // propagate out of the command.
            try
            {
                await Login(ct);
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
        }

        /// <summary>
        /// A dynamic command for Login.
        /// </summary>
        public async Task OnLogin(CancellationToken ct = default(CancellationToken))
        {
            try
            {
                await Login(ct);
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
        }


        public async Task Login(CancellationToken ct = default(CancellationToken))
        {
            ICallStatus status;

            // Marking the view busy also disables the EULA command for the duration of the login.
            SetBusy();

            // With an external provider configured, the container shows a provider view built for
            // the reported ADFS version; otherwise it shows the embedded browser control.
            // LoginAsync receives View.Browser in both cases.
            if (ExternalLoginService.IsConfigured())
            {
                string adfsVersion = ExternalLoginService.GetAdfsVersion();
                View.browserContainer.Content = new LoginExternalProviderView(adfsVersion);
            }
            else
                View.browserContainer.Content = View.Browser.Browser;

            status = await _loginService.LoginAsync(View.Browser);

            if (status.Success)
            {
                // The flag is cleared before subscribing, so auto-subscription runs only on a
                // success that occurs while the flag is still set.
                if (Properties.Settings.Default.IsFirstLogin == true)
                {
                    Properties.Settings.Default.IsFirstLogin = false;
                    // Auto-subscribe to configured channel groups
                    InitiateSubscribeFromConfiguration();
                }

                // Fire the event to launch the application
                PublishSuccessfulLogin();
            }
            else
            {
                LaunchLoginErrorAlert(status);
            }
            // This is reached on both the success path and the failure path.
            SetNotBusy();
        }

        /// <summary>
        /// A dynamic command for Logout.
        /// </summary>
        private async Task OnLogout(CancellationToken ct = default(CancellationToken))
        {
            try
            {
                await Logout(ct);
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
        }

        /// <summary>
        /// Logout picks the container content the same way Login does, waits for the service to log
        /// out, blocks cancelling, and then runs the main window's login command to bring the login
        /// back.
        /// </summary>
        public async Task Logout(CancellationToken ct = default(CancellationToken))
        {
            if (ExternalLoginService.IsConfigured())
            {
                string adfsVersion = ExternalLoginService.GetAdfsVersion();
                View.browserContainer.Content =
                    new LoginExternalProviderView(adfsVersion);
            }
            else
            {
                View.browserContainer.Content = View.Browser.Browser;
            }

            await _loginService.LogoutAsync(View.Browser);
            ViewModel.CanCancelLogin = false;
            MainWindowCommands.LoginCommand.Execute(null);
        }

        private void PublishSuccessfulLogin()
        {
            // auth change event subsequently propagates through dependent components:
            EventAggregator.GetEvent<AuthenticationStatusChangeEvent>().Publish(
                new AuthenticationStatusChangeEventArgs());
        }


        /// <summary>
        /// A user cancellation returns false without showing any window. Any other error opens a
        /// modal alert bound to this view model and returns its DialogResult, treating null as
        /// false.
        /// </summary>
        private bool LaunchLoginErrorAlert(ICallStatus status)
        {
            if (status.ErrorCode == AvailErrorCodes.UserCancelled) return false;

            var FailAlert = new LoginAlertWindow(ErrorCodeMapService, status);
            FailAlert.DataContext = ViewModel;
            FailAlert.Topmost = true;
            FailAlert.WindowStartupLocation = WindowStartupLocation.CenterScreen;

            return FailAlert.ShowDialog().GetValueOrDefault();
        }

        private void DisplayEULA()
        {
            var eulaDisplay = new TermsWindow();
            eulaDisplay.Owner = Application.Current.MainWindow;
            eulaDisplay.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // The terms window opens non-modally, owned by and centred on the main window.
            eulaDisplay.Show();
        }

        protected void InitiateSubscribeFromConfiguration(bool resetState = false)
        {
            // Login calls this with the default, so the saved state is cleared only when a caller
            // explicitly asks for it.
            if (resetState)
            {
                // Clear out the subscription state file
                SubscriptionHelper.ResetSubscriptionState();
            }

            var configMap = SubscriptionHelper.GetSubscriptionState();
            // An empty map subscribes to nothing.
            if (configMap.Count() > 0)
            {
                foreach (var key in configMap.Keys)
                {
                    var value = configMap[key];
                    // Entries holding Guid.Empty are skipped; every other entry is both subscribed
                    // and written back to the subscription config.
                    if (value != Guid.Empty)
                    {
                        // The subscription task is not awaited, so the loop and the config
                        // write-back proceed without waiting for the subscription to finish.
                        _channelService.SubscribeChannelGroupAsync(value);
                        SubscriptionHelper.AddValueToSubscriptionConfig(key, value);
                    }
                }
            }
        }

        private bool ShowUpgradeAlert(IAuthorizationResult authResult)
        {
            // The alert is shown only when access is denied and an alert type is set; whether or
            // not it was shown, the return value is the authorization result.
            if (!authResult.Result && authResult.AlertType != 0)
                new UpgradeAvailAlert(ErrorCodeMapService, authResult)
                { WindowStartupLocation = WindowStartupLocation.CenterOwner }
                    .ShowDialog();
            return authResult.Result;
        }

        private void SetBusy()
        {
            // Both guards make repeated calls harmless, so SetBusy followed by SetNotBusy always
            // restores the EULA command.
            if (ViewModel.IsBusy) return;

            ViewModel.IsBusy = true;
            _canDisplayEULA = false;
        }
        private void SetNotBusy()
        {
            if (!ViewModel.IsBusy) return;

            ViewModel.IsBusy = false;
            _canDisplayEULA = true;
        }

        public bool RequestUserInput()
        {
            // Always returns false.
            return false;
        }

        /// <summary>
        /// Runs on every ExpiredToken event, but only the first event after a reset triggers a
        /// refresh. Later events just count up; on the 15th counted event, or the first one after
        /// it, both fields reset, so the next expired-token event refreshes again. A refresh that
        /// throws leaves handled false, so the next event retries it.
        /// </summary>
        private async void ExpiredTokenHandler(EventArgs args)
        {
            // The count is incremented outside the try block, so an event whose refresh throws is
            // still counted.
            queueTracker++;
            try
            {
                if (!handled)
                {
                    // Handled becomes true only after the awaited refresh completes, so an event
                    // that arrives while a refresh is still pending also starts a refresh.
                    await _loginService.RefreshLoginAsync();
                    handled = true;
                }
                else
                {
                    // queueTracker counts every event since the last reset, including the one that
                    // did the refresh, so the reset happens on the 15th event overall. The count
                    // is compared with 15 or more, so events counted while a refresh was failing
                    // or pending cannot carry it past the reset.
                    if (queueTracker >= 15)
                    {
                        handled = false;
                        queueTracker = 0;
                    }
                }
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
        }

    }
}
