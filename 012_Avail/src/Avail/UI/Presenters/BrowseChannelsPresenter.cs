/*
 * Presents a browsable list of globally available channels and lets the user select, open links
 * for, and subscribe to or unsubscribe from them. Loading the view or running the Home command
 * fills the list with one page of channels from the channel service, and selecting a channel loads
 * its claims through the authorization service before recording it as the application's current
 * channel. Subscribing can lead to a modal request-access dialog, which then re-runs the selection
 * path for that channel. Long operations bracket their work with SetBusy and SetNotBusy, and every
 * command's can-execute check reads the same IsBusy flag.
 */
using AVAIL.Infrastructure.Interfaces;
using Avail.UI.Commands;
using Avail.UI.Interfaces;
using Avail.UI.Models;
using Avail.UI.Properties;
using Avail.UI.ViewModels;
using Avail.UI.Views;
using Hydrogen.Net.Core.Authorization;
using Hydrogen.Net.Core.Models.Analytics;
using Hydrogen.Net.Services;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Application = System.Windows.Application;

namespace Avail.UI.Presenters
{
    public class BrowseChannelsPresenter
        : PresenterBase<BrowseChannelsView, BrowseChannelsViewModel>, IStatusProvider
    {
        /// <summary>
        /// Page size sent with every channel request, so each load fetches at most 200 channels.
        /// </summary>
        private static readonly int DEFAULT_ITEMS_PER_PAGE = 200;
        /// <summary>
        /// Static, so it is shared by every presenter instance in the process: the first OnLoad or
        /// OnHome call only sets it, and later calls load the channels.
        /// </summary>
        private static bool _loadChannels = false;

        private readonly IServiceScopeFactory _serviceScopeFactory;

        private ICommand _homeCommand;
        private ICommand _channelSelectionChangeCommand;
        private ICommand _channelDeselectionChangeCommand;
        private ICommand _globalLinkCommand;
        private ICommandCancellable _subscribeChannelCommand;

        public Status Status { get; set; }
        public IAuthorizationService AuthorizationService { get; set; }
        public IChannelService ChannelService { get; set; }
        public IAccountService AccountService { get; set; }
        public IAnalyticsService AnalyticsService { get; set; }

        public BrowseChannelsPresenter(
            IErrorCodeMapService errorCodeMapService,
            IServiceScopeFactory serviceScopeFactory,
            IAccountService accountService,
            IAuthorizationService authorizationService,
            IChannelService channelService,
            IAnalyticsService analyticsService
            ) : base(errorCodeMapService)
        {
            _serviceScopeFactory = serviceScopeFactory;
            AccountService       = accountService;
            AuthorizationService = authorizationService;
            ChannelService       = channelService;
            AnalyticsService     = analyticsService;
            // OnInitialize runs here, after all services are assigned, so anything it triggers can
            // use them.
            OnInitialize();
        }

        public override void OnInitialize()
        {
            ViewModel.Header.ToolTip = Resources.Label_Marketplace;

            // GetImage is reached through the type name, so this handler is attached to a static
            // event and answers image requests from every ChannelViewModel.
            ChannelViewModel.GetImage += ChannelViewModel_GetImage;

            InitializeServices();

            Status = Status.NotBusy;

            base.OnInitialize();
        }

        public override async void OnLoad()
        {
            try
            {
                var credentials = ApplicationContext.LocalCredentials;

                // Unauthenticated users get an empty view, with no current user and no load.
                if (!credentials.IsAuthenticated)
                    return;

                var currentUserId = credentials.AvailUserId;
                ViewModel.CurrentUser = currentUserId;

                if (_loadChannels)
                {
                    await LoadChannels(CancellationToken.None);
                }
                else
                {
                    _loadChannels = true;
                }
            }
            catch (OperationCanceledException)
            {
                LOG.Debug("Operation Cancelled");
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
        }

        public override void OnUnload()
        {
            // Clears the loaded channels and disconnects the channel service, so the next load
            // starts from an empty list.
            ViewModel.ClearChannels();
            ChannelService.Disconnect();
        }

        #region Regions

        public override void RegisterCommands()
        {
            // Each command instance is kept in a field so UnregisterCommands can remove exactly
            // the instance that was registered.
            BrowseChannelsCommands.HomeCommand.Register(_homeCommand = new RelayCommand(OnHome));
            BrowseChannelsCommands.ChannelSelectionChangeCommand.Register(_channelSelectionChangeCommand = new CancellableCommandGeneric<IList>(OnChannelSelectionChange, CanChannelSelectionChange));
            BrowseChannelsCommands.ChannelDeselectionChangeCommand.Register(_channelDeselectionChangeCommand = new RelayCommand<IList>(OnChannelDeselectionChange, CanChannelDeselectionChange));
            BrowseChannelsCommands.GlobalLinkCommand.Register(_globalLinkCommand = new CommandBase<bool>(OnGlobalLink));
            BrowseChannelsCommands.SubscribeChannelCommand.Register(_subscribeChannelCommand = new CancellableCommandGeneric<ChannelViewModel>(OnSubscribeChannel, CanSubscribeChannel));
        }

        public override void UnregisterCommands()
        {
            BrowseChannelsCommands.HomeCommand.Unregister(_homeCommand);
            BrowseChannelsCommands.ChannelSelectionChangeCommand.Unregister(_channelSelectionChangeCommand);
            BrowseChannelsCommands.ChannelDeselectionChangeCommand.Unregister(_channelDeselectionChangeCommand);
            BrowseChannelsCommands.GlobalLinkCommand.Unregister(_globalLinkCommand);
            BrowseChannelsCommands.SubscribeChannelCommand.Unregister(_subscribeChannelCommand);
        }

        #endregion

        #region Command Validations

        /// <summary>
        /// All three checks block their command while a load, selection or other busy operation is
        /// running; SetBusy and SetNotBusy make WPF re-query them.
        /// </summary>
        private bool CanChannelSelectionChange()
            => !ViewModel.IsBusy;

        private bool CanChannelDeselectionChange(IList selectedItems)
            => !ViewModel.IsBusy;

        private bool CanSubscribeChannel()
            => !ViewModel.IsBusy;

        #endregion

        #region Event Callbacks

        private void ChannelViewModel_GetImage(object sender, ChannelViewModel.ImageLoadEventArgs args)
        {
            // Uses the preview image already held on the channel model, so no image is fetched
            // here.
            args.Bitmap = args.Channel.PreviewImage;
        }

        #endregion

        #region Command Callbacks

        private void InitializeServices()
        {
        }

        /// <summary>
        /// Does the same as OnLoad, including the shared first-call rule for _loadChannels.
        /// </summary>
        private async void OnHome()
        {
            try
            {
                var credentials = ApplicationContext.LocalCredentials;

                if (!credentials.IsAuthenticated)
                    return;

                var currentUserId = credentials.AvailUserId;
                ViewModel.CurrentUser = currentUserId;

                if (_loadChannels)
                {
                    await LoadChannels(CancellationToken.None);
                }
                else
                {
                    _loadChannels = true;
                }
            }
            catch (OperationCanceledException)
            {
                LOG.Debug("Operation Cancelled");
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
        }

        private async Task LoadChannels(CancellationToken ct)
        {
            try
            {
                SetBusy();

                // The page counter is reset to 0 each time, so nextPage is always 1 and only the
                // first page of at most 200 channels is shown, using whatever PagingState the view
                // model already holds.
                ViewModel.Channels.Clear();
                ViewModel.NumberOfPagesLoaded = 0;

                var nextPage = ViewModel.NumberOfPagesLoaded + 1;
                var pageData = await LoadPageOfChannelsNoFilters(nextPage, ViewModel.PagingState);

                // Both callers pass CancellationToken.None, so on those paths this check never
                // throws.
                ct.ThrowIfCancellationRequested();

                ViewModel.PagingState = pageData.PagingState;
                PopulateChannels(pageData);
                return;
            }
            catch (OperationCanceledException)
            {
                LOG.Debug("Operation Cancelled.");
            }
            catch (Exception e)
            {
                // Failures are only logged at debug level and leave the list empty; the finally
                // block still clears the busy flag.
                LOG.Debug("OnLoadChannels Error", e);
            }
            finally
            {
                SetNotBusy();
            }
        }

        private async Task<PageInformation> LoadPageOfChannelsNoFilters(
            int nextPage,
            string pagingState)
        {

            // Load channels
            // ====================================================================
            var pageInformation = new PageInformation();

            // The service's paging state is passed back on later requests, so it must be stored in
            // the view model with each result.
            var result = await ChannelService.GetGlobalChannelsResultAsync(nextPage, DEFAULT_ITEMS_PER_PAGE, pagingState);

            pageInformation.PageOfChannels = result.Results;
            pageInformation.ResultSize = result.ResultSize;
            pageInformation.PagingState = result.PagingState;

            return pageInformation;
        }

        private async Task ChannelSelectionChange(CancellationToken ct, ChannelViewModel channelViewModel)
        {
            try
            {
                SetBusy();

                // Claims are loaded only once per channel; if the identity is already set, the
                // method goes straight to recording the current channel.
                if (!channelViewModel.Channel.IsClaimsIdentitySet)
                {
                    var credentials      = ApplicationContext.LocalCredentials;
                    var authorizeChannel = new LoadClaimsAuthArgs
                    {
                        Credentials   = credentials,
                        TargetChannel = channelViewModel.Channel
                    };

                    // ContinueWith runs whether authorization succeeded, failed or was cancelled,
                    // so the view model is always invalidated; awaiting the continuation does not
                    // rethrow an exception from the authorization call itself.
                    await AuthorizationService
                        .AuthorizeAsync(AuthorizeActivities.LoadClaims, authorizeChannel, ct)
                        .ContinueWith(result =>
                        {
                            channelViewModel.InvalidateViewModel();
                        });
                }

                if (channelViewModel != null)
                {
                    // Records the selected channel's Id under the "CurrentChannel" application
                    // property.
                    ApplicationContext.SetProperty("CurrentChannel", channelViewModel.Channel.Id);
                }
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
            finally
            {
                SetNotBusy();
            }
        }

        private void OnGlobalLink(bool isInfoLink)
        {
            GlobalLink(isInfoLink);
        }

        private void GlobalLink(bool isInfoLink)
        {
            try
            {
                // Resolves the selected channel against the loaded list by Id; any exception while
                // matching or starting the process is logged and otherwise swallowed.
                var selectedChannel = ViewModel.Channels.FirstOrDefault(x => x.Id == ViewModel.SelectedChannel.Id);
                if (isInfoLink)
                {
                    // The flag chooses the URL: true opens InfoUrl, false opens PurchaseUrl, each
                    // handed to Process.Start.
                    Process.Start(selectedChannel?.InfoUrl);
                }
                else
                {
                    Process.Start(selectedChannel?.PurchaseUrl);
                }
            }
            catch (Exception e)
            {
                LOG.Error("Error opening global link. ERROR - ", e);
                return;
            }
        }

        private async void OnChannelSelectionChange(CancellationToken ct, IList selectedChannels)
        {
            // Only the first selected item is used; an empty selection does nothing.
            var first = selectedChannels.Cast<ChannelViewModel>().FirstOrDefault();

            if (first != null)
            {
                await ChannelSelectionChange(ct, first);
            }
        }

        private void OnChannelDeselectionChange(IList selectedChannels)
        {
            // Clears the selection on the view model whatever the list of deselected items
            // contains.
            ViewModel.SelectedChannel = null;
        }

        private async void OnSubscribeChannel(CancellationToken ct, ChannelViewModel channelVm)
        {
            await SubscribeChannel(ct, channelVm);
        }

        private async Task SubscribeChannel(CancellationToken ct, ChannelViewModel channelVm)
        {
            try
            {
                var channel = channelVm.Channel;
                // Toggles the current state: a subscribed channel is unsubscribed and an
                // unsubscribed one is subscribed.
                var subscribe = !channelVm.IsSubscribed;

                var analyticsEvents = new AvailEventActivity(subscribe
                    ? "Subscribe"
                    : "Unsubscribe", "Channel", channelVm.Name, 1)
                {
                    SourceMode = "Marketplace",
                    Channel    = channelVm.Channel
                };
                // The analytics event is tracked before the service call, so it is recorded even
                // if the subscription change then fails.
                AnalyticsService.Track(analyticsEvents);

                await ChannelService.SetChannelIsSubscribedAsync(channelVm.Channel, subscribe);

                ct.ThrowIfCancellationRequested();

                // The local flag changes only after the service call completes without
                // cancellation.
                channelVm.IsSubscribed = subscribe;

                // Only when subscribing to a channel that carries the formatted IsLocked claim is
                // the request-access dialog shown.
                if (subscribe && channel.ContainsFormattedClaim("Channel.{0}.IsLocked"))
                {
                    await OnUnlockChannelAsync(ct, channelVm);
                }

                var command = MainChannelsCommand.HomeCommand;
                // Finally runs the main channels Home command; only cancellation is caught here,
                // so other exceptions leave this method uncaught.
                command.Execute(ct);
            }
            catch (OperationCanceledException)
            {
                LOG.Debug("Operation Cancelled");
            }
        }

        #endregion

        #region Methods

        private void PopulateChannels(PageInformation pageData)
        {
            foreach (var channel in pageData.PageOfChannels)
            {
                var channelViewModel = new ChannelViewModel(channel);
                // Marks the channel as the user's own when its creator id equals the signed-in
                // user's id.
                channelViewModel.IsAuthor = channelViewModel.CreatorUserId == ApplicationContext.LocalCredentials.AvailUserId;

                ViewModel.AddChannel(channelViewModel);
            }
        }

        private async Task OnUnlockChannelAsync(CancellationToken ct, ChannelViewModel vm)
        {
            var ok = ShowRequestAccessDialog(vm);
            if (ok)
            {
                // After the user confirms the dialog, authorization is reset and the selection
                // path runs again for this channel.
                vm.IsAuthorized = false;
                await ChannelSelectionChange(ct, vm);
            }
        }

        private bool ShowRequestAccessDialog(ChannelViewModel channelViewModel, IConnectorService service = null)
        {
            var ok = false;
            // A fresh DI scope gives the dialog its own presenter, which is disposed together with
            // any scoped services when the scope ends.
            using (var scope = _serviceScopeFactory.CreateScope())
            {
                var presenter = scope.ServiceProvider.GetRequiredService<RequestAccessPresenter>();
                presenter.SetChannel(channelViewModel.Channel, service);

                var dialogResult = presenter.ShowDialog(Application.Current.MainWindow);

                presenter.Dispose();
                // ShowDialog returns a nullable bool, so only an explicit true counts as
                // confirmation; null or false gives false.
                ok = dialogResult != null && (bool) dialogResult;
            }

            return ok;
        }

        private void SetBusy()
        {
            ViewModel.IsBusy = true;
            // Forces WPF to re-evaluate CanExecute at once so buttons disable while busy.
            CommandManager.InvalidateRequerySuggested();
        }

        private void SetNotBusy()
        {
            // Queued on the view's dispatcher at DataBind priority, so IsBusy is cleared
            // asynchronously, possibly after the calling finally block has already returned.
            View.Dispatcher.InvokeAsync(() =>
                {
                    ViewModel.IsBusy = false;
                    CommandManager.InvalidateRequerySuggested();
                },
                DispatcherPriority.DataBind);
        }

        #endregion
    }
}
