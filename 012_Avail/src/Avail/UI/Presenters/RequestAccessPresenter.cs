/*
 * Drives a modal dialog that requests access to a channel. The constructor stores the channel and
 * authorization services, and RegisterCommands binds four shared commands to this presenter's
 * handlers. SetChannel must be called before a request is sent, so the view model knows whether it
 * holds a connector or a vendor channel. Sending either authorizes a connector directly, or, for a
 * vendor, opens the unlock URI and then asks the authorization service for access. Outcomes land
 * in the view model's IsSuccess or Error flags, and closing the dialog sets the view's
 * DialogResult.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Avail.UI.Commands;
using Avail.UI.Interfaces;
using Avail.UI.ViewModels;
using Avail.UI.Views;
using AVAIL.Infrastructure.Interfaces;
using Common.Logging;
using Hydrogen.Net;
using Hydrogen.Net.Core.Authorization.Arguments;
using Hydrogen.Net.Services;

namespace Avail.UI.Presenters
{
    public class RequestAccessPresenter : DialogPresenterBase<RequestAccessView, RequestAccessViewModel>, IStatusProvider
    {
        private ICommandCancellable _cancelCommand;
        private ICommandCancellable _sendRequestCommand;
        private ICommand _completeSuccessCommand;
        private ICommand _globalLinkCommand;

        /// <summary>
        /// Forwarded to the view model, so IStatusProvider callers read and write the same value
        /// the view shows.
        /// </summary>
        public Interfaces.Status Status
        {
            get => ViewModel.Status;
            set => ViewModel.Status = value;
        }

        public IChannelService ChannelService { get; set; }

        public IAuthorizationService AuthorizationService { get; set; }

        public RequestAccessPresenter(IErrorCodeMapService errorCodeMapService,
            IAuthorizationService authorizationService, IChannelService channelService) : base(errorCodeMapService)
        {
            AuthorizationService = authorizationService;
            ChannelService = channelService;
            // Called only after both services are assigned.
            OnInitialize();
        }

        public override void OnInitialize()
        {
            base.OnInitialize();
            InitializeServices();
        }

        public override void OnLoad() { }

        public override void OnUnload() { }

        /// <summary>
        /// Each handler instance is kept in a field so UnregisterCommands can pass the same
        /// instance back to the shared command.
        /// </summary>
        public override void RegisterCommands()
        {
            RequestAccessCommands.CancelCommand.Register(_cancelCommand =
                new CancellableCommand(OnCancel));
            RequestAccessCommands.CompleteSuccessCommand.Register(_completeSuccessCommand =
                new RelayCommand(OnCompleteSuccess));
            RequestAccessCommands.SendRequestCommand.Register(_sendRequestCommand =
                new CancellableCommand(OnRequest));
            RequestAccessCommands.GlobalLinkCommand.Register(_globalLinkCommand = new RelayCommand(OnGlobalLink));
        }

        public override void UnregisterCommands()
        {
            RequestAccessCommands.CancelCommand.Unregister(_cancelCommand);
            RequestAccessCommands.CompleteSuccessCommand.Unregister(_completeSuccessCommand);
            RequestAccessCommands.SendRequestCommand.Unregister(_sendRequestCommand);
            RequestAccessCommands.GlobalLinkCommand.Unregister(_globalLinkCommand);
        }

        /// <summary>
        /// Only ConnectorChannel takes the connector path, and only that path uses the connector
        /// service argument. Any other channel type is treated as a vendor channel.
        /// </summary>
        public void SetChannel(IChannel channel, IConnectorService service)
        {
            if (channel.Type == AVAIL.Infrastructure.ChannelTypeEnum.ConnectorChannel)
            {
                ViewModel.SetAsConnector(channel, service);
            }
            else
            {
                ViewModel.SetAsVendor(channel);
            }
        }

        private void InitializeServices() { }

        private void OnSuccess()
        {
            ViewModel.IsSuccess = true;
        }

        private void OnCompleteSuccess()
        {
            View.DialogResult = true;
        }

        /// <summary>
        /// DialogResult is set before the token is checked, so the dialog result is false even when
        /// an already cancelled token then throws OperationCanceledException.
        /// </summary>
        private void OnCancel(CancellationToken ct = default(CancellationToken))
        {
            View.DialogResult = false;
            ct.ThrowIfCancellationRequested();
        }

        /// <summary>
        /// Because this is async void, exceptions from either path would otherwise be lost, so they
        /// are logged here instead. An exception does not set Error. The finally block clears
        /// IsBusy on success, failure or exception, so the busy state never stays on.
        /// </summary>
        private async void OnRequest(CancellationToken ct = default(CancellationToken))
        {
            try
            {
                ViewModel.IsBusy = true;
                if (ViewModel.IsConnector)
                {
                    await RequestWithConnector(ct);
                }
                else
                {
                    await RequestWithVendor(ct);
                }
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
            finally
            {
                ViewModel.IsBusy = false;
            }
        }

        private async Task RequestWithConnector(CancellationToken ct = default(CancellationToken))
        {
            // Cancellation is checked once, before the call. The token is not passed to the
            // channel service, so a request already in flight is not stopped.
            if (ct.IsCancellationRequested) return;
            // Allow for request with manual entry of username/password
            bool success;
            // When the view model needs credentials, the username and password typed into the
            // dialog are sent. Otherwise the connector is authorized without them.
            if (ViewModel.NeedsCredentials)
            {
                success = await ChannelService.AuthorizeConnectorWithCredentialsAsync(ViewModel.Channel, ViewModel.Username, ViewModel.Password);
            }
            else
            {
                success = await ChannelService.AuthorizeConnectorAsync(ViewModel.Channel);
            }

            if (success)
            {
                OnSuccess();
            }
            else
            {
                ViewModel.Error = true;
            }
        }

        private async Task RequestWithVendor(CancellationToken ct = default(CancellationToken))
        {
            // Opens the returned URI with the shell's default handler, then asks for authorization
            // straight away without waiting for the user.
            string requestUri = await ChannelService.UnlockChannelAsync(ViewModel.Channel);
            Process.Start(requestUri);
            if (await RequestAuthorizationAsync(ct))
            {
                OnSuccess();
            }
            else
            {
                ViewModel.Error = true;
            }
        }

        /// <summary>
        /// Returns only the Result flag of the AccessDataChannel authorization. The request uses
        /// the application's local credentials, and the cancellation token is passed through.
        /// </summary>
        private async Task<bool> RequestAuthorizationAsync(CancellationToken ct = default(CancellationToken))
        {
            AccessChannelAuthArgs authArgs = new AccessChannelAuthArgs()
            {
                Credentials = ApplicationContext.LocalCredentials,
                TargetChannel = ViewModel.Channel,
                // Reset channels and claim certificates to get all new claims, including added unlocked channels
                InvalidateClaims = true
            };

            return (await AuthorizationService.AuthorizeAsync(AuthorizeActivities.AccessDataChannel, authArgs, ct))
                .Result;
        }

        /// <summary>
        /// Opens PurchaseUri. Any exception is logged at debug level and swallowed, so a failed
        /// launch never escapes the command.
        /// </summary>
        private void OnGlobalLink()
        {
            try
            {
                Process.Start(ViewModel.PurchaseUri);
            }
            catch (OperationCanceledException)
            {
                LOG.Debug("Operation Cancelled");
            }
            catch (Exception e)
            {
                LOG.Debug("Error opening global link", e);
            }
        }
    }
}
