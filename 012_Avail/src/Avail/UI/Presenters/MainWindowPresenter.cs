using System;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using Avail.UI.Commands;
using Avail.UI.ViewModels;
using Avail.UI.Views;
using AVAIL.Infrastructure.Events;
using AVAIL.Infrastructure.Interfaces;
using Hydrogen.Net.Core.Events;
using Microsoft.Extensions.DependencyInjection;
using static Hydrogen.Net.Core.Events.NavigationEvents;

namespace Avail.UI.Presenters
{
    /// <summary>
    /// The main window: places the channels view, the marketplace and the status bar, shows full
    /// views (login, publish, manage portal...) over them, and handles the window, tray and account
    /// commands.
    /// </summary>
    public class MainWindowPresenter : PresenterBase<MainWindow, MainWindowViewModel>
    {
        /// <summary>
        /// The launch arguments, stored before the window exists.
        /// </summary>
        private static string[] _args = new string[0];

        private readonly IServiceProvider _serviceProvider;
        private readonly LoginPresenter _loginPresenter;
        private readonly MainChannelsPresenter _mainChannelsPresenter;
        private readonly StatusBarPresenter _statusBarPresenter;

        private ICommand _minimizeCommand;
        private ICommand _maximizeCommand;
        private ICommand _restoreCommand;
        private ICommand _closeCommand;
        private ICommand _exitCommand;
        private ICommand _loginCommand;
        private ICommand _logoutCommand;
        private ICommand _aboutCommand;
        private ICommand _closeFullViewCommand;
        private ICommand _newWindowCommand;
        private ICommand _manageApplicationsCommand;
        private ICommand _managePortalCommand;

        public MainWindowPresenter(IErrorCodeMapService errorCodeMapService, IServiceProvider serviceProvider, LoginPresenter loginPresenter, MainChannelsPresenter mainChannelsPresenter, StatusBarPresenter statusBarPresenter) : base(errorCodeMapService)
        {
            _serviceProvider = serviceProvider;
            _loginPresenter = loginPresenter;
            _mainChannelsPresenter = mainChannelsPresenter;
            _statusBarPresenter = statusBarPresenter;
            OnInitialize();
        }

        public static void StoreArgs(string[] args)
        {
            _args = args ?? new string[0];
        }

        public override void OnInitialize()
        {
            base.OnInitialize();
            ViewModel.MainContent = _mainChannelsPresenter.View;
            ViewModel.StatusBarContent = _statusBarPresenter.View;
            ViewModel.MarketplaceContent = _serviceProvider.GetRequiredService<BrowseChannelsPresenter>().View;
            // A second start brings this window to the front; a link it hands over is opened when
            // stored, and one still stored is opened here.
            View.Activated += async (sender, e) => await _mainChannelsPresenter.OpenStoredLink();
        }

        public override void RegisterCommands()
        {
            MainWindowCommands.MinimizeCommand.Register(_minimizeCommand = new RelayCommand(() => View.WindowState = WindowState.Minimized));
            MainWindowCommands.MaximizeCommand.Register(_maximizeCommand = new RelayCommand(() => View.WindowState = WindowState.Maximized));
            MainWindowCommands.RestoreCommand.Register(_restoreCommand = new RelayCommand(() => View.WindowState = WindowState.Normal));
            MainWindowCommands.CloseCommand.Register(_closeCommand = new RelayCommand(OnClose));
            MainWindowCommands.ExitCommand.Register(_exitCommand = new RelayCommand(OnExit));
            MainWindowCommands.LoginCommand.Register(_loginCommand = new RelayCommand(OnLogin));
            MainWindowCommands.LogoutCommand.Register(_logoutCommand = new RelayCommand(OnLogout));
            MainWindowCommands.AboutCommand.Register(_aboutCommand = new RelayCommand(OnAbout));
            MainWindowCommands.CloseFullViewCommand.Register(_closeFullViewCommand = new RelayCommand(CloseFullView));
            MainWindowCommands.NewWindowCommand.Register(_newWindowCommand = new RelayCommand<NewWindowViewModel>(OnNewWindow));
            MainWindowCommands.ManageApplicationsCommand.Register(_manageApplicationsCommand = new RelayCommand(OnManageApplications));
            MainWindowCommands.ManagePortalCommand.Register(_managePortalCommand = new RelayCommand(OnManagePortal));
        }

        public override void UnregisterCommands()
        {
            MainWindowCommands.MinimizeCommand.Unregister(_minimizeCommand);
            MainWindowCommands.MaximizeCommand.Unregister(_maximizeCommand);
            MainWindowCommands.RestoreCommand.Unregister(_restoreCommand);
            MainWindowCommands.CloseCommand.Unregister(_closeCommand);
            MainWindowCommands.ExitCommand.Unregister(_exitCommand);
            MainWindowCommands.LoginCommand.Unregister(_loginCommand);
            MainWindowCommands.LogoutCommand.Unregister(_logoutCommand);
            MainWindowCommands.AboutCommand.Unregister(_aboutCommand);
            MainWindowCommands.CloseFullViewCommand.Unregister(_closeFullViewCommand);
            MainWindowCommands.NewWindowCommand.Unregister(_newWindowCommand);
            MainWindowCommands.ManageApplicationsCommand.Unregister(_manageApplicationsCommand);
            MainWindowCommands.ManagePortalCommand.Unregister(_managePortalCommand);
        }

        protected override void RegisterEvents()
        {
            EventAggregator.GetEvent<FullViewOpenEvent>().Subscribe(FullViewOpenHandler, ThreadOption.UIThread);
            EventAggregator.GetEvent<FullViewCloseEvent>().Subscribe(CloseFullView, ThreadOption.UIThread);
            EventAggregator.GetEvent<AuthenticationStatusChangeEvent>().Subscribe(AuthenticationStatusChangeHandler, ThreadOption.UIThread);
        }

        protected override void UnregisterEvents()
        {
            EventAggregator.GetEvent<FullViewOpenEvent>().Unsubscribe(FullViewOpenHandler);
            EventAggregator.GetEvent<FullViewCloseEvent>().Unsubscribe(CloseFullView);
            EventAggregator.GetEvent<AuthenticationStatusChangeEvent>().Unsubscribe(AuthenticationStatusChangeHandler);
        }

        /// <summary>
        /// A successful sign-in closes the login page and starts the marketplace, whose first
        /// showing then loads its channels.
        /// </summary>
        private void AuthenticationStatusChangeHandler(AuthenticationStatusChangeEventArgs args)
        {
            CloseFullView();
            BrowseChannelsCommands.HomeCommand.TryExecute(null);
        }

        /// <summary>
        /// Shows a presenter's view (or a view itself) over the main content until it is closed.
        /// </summary>
        public void FullViewOpenHandler(object presenter)
        {
            ViewModel.FullViewContent = presenter is IPresenter p ? p.View : presenter;
        }

        public void CloseFullView()
        {
            ViewModel.FullViewContent = null;
        }

        /// <summary>
        /// Closing the window keeps the app running in the tray.
        /// </summary>
        private void OnClose()
        {
            View.Hide();
            View.Notify();
        }

        private void OnExit()
        {
            Application.Current.Shutdown();
        }

        private async void OnLogin()
        {
            try
            {
                FullViewOpenHandler(_loginPresenter);
                await _loginPresenter.OnLogin(CancellationToken.None);
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
        }

        private void OnLogout()
        {
            LoginCommands.LogoutCommand.TryExecute(CancellationToken.None);
        }

        private void OnAbout()
        {
            var version = Assembly.GetEntryAssembly()?.GetName().Version?.ToString() ?? string.Empty;
            var dialog = new AboutDialog(new AboutViewModel(version, Avail.WebAPI.SDK.Configuration.AVAIL_V2_AUTH_SERVICE.ToString()))
            {
                Owner = View,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            dialog.ShowDialog();
        }

        private void OnNewWindow(NewWindowViewModel model)
        {
            var window = new FullScreenWindow
            {
                DataContext = model,
                Owner = View
            };
            window.Show();
        }

        private void OnManageApplications()
        {
            FullViewOpenHandler(_serviceProvider.GetRequiredService<ManageApplicationMappingsPresenter>());
        }

        private void OnManagePortal()
        {
            FullViewOpenHandler(_serviceProvider.GetRequiredService<ManagePortalPresenter>());
        }
    }
}
