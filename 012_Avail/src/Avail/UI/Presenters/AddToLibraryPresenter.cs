using AVAIL.Infrastructure.Events;
using AVAIL.Infrastructure.Interfaces;
using Avail.UI.Commands;
using Avail.UI.Controls;
using Avail.UI.Interfaces;
using Avail.UI.Properties;
using Avail.UI.UserSettings;
using Avail.UI.ViewModels;
using Avail.UI.Views;
using Hydrogen.Net.Core.Authorization;
using Hydrogen.Net.Core.Events;
using Hydrogen.Net.Services;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Application = System.Windows.Application;

namespace Avail.UI.Presenters
{
    /// <summary>
    /// This presenter is used to copy content into an existing library.
    /// </summary>
    public class AddToLibraryPresenter
        : DialogPresenterBase<AddToLibraryView, AddToLibraryViewModel>, IStatusProvider
    {
        #region Members

        /// <summary>
        /// Command that is executed when the add new channel button is pushed.
        /// </summary>
        private ICommand _addNewChannelCommand;

        /// <summary>
        /// Command that is executed when the cancel new channel button is pushed.
        /// </summary>
        private ICommand _cancelNewChannelCommand;

        /// <summary>
        /// Command that is executed when the Cancel button is pushed.
        /// </summary>
        private ICommand _cancelCopyContentCommand;

        /// <summary>
        /// Command that is executed when the Copy button is selected.
        /// </summary>
        private ICommand _copyContentCommand;

        /// <summary>
        /// Command that is executer when the Move button is selected.
        /// </summary>
        private ICommand _moveContentCommand;

        /// <summary>
        /// Command that is executed when the enter key is pressed while
        /// within the Add New Channel text box.
        /// </summary>
        private ICommand _onAddNewChannelCommand;

        #endregion


        #region Properties

        /// <inheritdoc />
        public Status Status
        {
            get { return ViewModel.Status; }
            set { ViewModel.Status = value; }
        }

        /// <summary>
        /// Gets or sets the channel service.
        /// </summary>
        public IChannelService ChannelService { get; set; }

        /// <summary>
        /// Gets or sets the authorization service.
        /// </summary>
        public IAuthorizationService AuthorizationService { get; set; }

        #endregion


        #region CTor

        /// <summary>
        /// Constructor
        /// </summary>
        public AddToLibraryPresenter(IErrorCodeMapService errorCodeMapService,
            IAuthorizationService authorizationService,
            IChannelService channelService) : base(errorCodeMapService)
        {
            AuthorizationService = authorizationService;
            ChannelService = channelService;

            // Services are assigned before OnInitialize runs so that anything the initialization
            // reaches already sees them.
            OnInitialize();
        }

        #endregion


        #region Methods

        public override void OnInitialize()
        {
            base.OnInitialize();

            InitializeServices();
        }

        public override async void OnLoad()
        {
            try
            {
                //Block all the buttons until we show the Channel View
                ViewModel.IsBusy = true;

                // Each load gets a fresh token source. Both cancel buttons cancel this same
                // source, which stops the channel fetch below. Once cancelled, it stays cancelled
                // until the next load.
                ViewModel.CancellationToken = new CancellationTokenSource();
                // Move is offered only when the source channel is not global. Otherwise the Move
                // button stays in whatever state the view model already had.
                if(ViewModel.CurrentChannel.IsGlobal == false)
                    ViewModel.IsMoveVisible = true;
                ViewModel.IsCreatingChannel = false;

                // When the user cancels during the fetch, an OperationCanceledException comes out
                // here. It is logged at debug level rather than as an error.
                await AddAvailableChannels(ViewModel.CancellationToken.Token);
            }
            catch (OperationCanceledException)
            {
                LOG.Debug("User cancelled Add To Channel");
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
            finally
            {
                // The finally block always re-enables the buttons, whether the load completed, was
                // cancelled or failed.
                ViewModel.IsBusy = false;
            }
        }

        public override void OnUnload()
        {
            //Do nothing
        }

        /// <summary>
        /// Resets the values of the view model
        /// </summary>
        public void ResetViewModel()
        {
            ViewModel.Clear();
        }

        public override void RegisterCommands()
        {
            // Handlers that call the authorization service are wrapped as cancellable commands and
            // receive a token.
            AddToCommands.AddNewChannelCommand.Register(_addNewChannelCommand = new CancellableCommand(OnAddNewChannel));

            AddToCommands.CancelNewChannelCommand.Register(_cancelNewChannelCommand = new RelayCommand(OnCancelNewChannel));

            AddToCommands.CancelCopyContentCommand.Register(_cancelCopyContentCommand = new RelayCommand(OnCancelCopyContent));

            AddToCommands.CopyContentCommand.Register(_copyContentCommand = new RelayCommand(OnCopyContent));

            AddToCommands.MoveContentCommand.Register(_moveContentCommand = new RelayCommand(OnMoveContent));

            AddToCommands.OnAddNewChannelCommand.Register(_onAddNewChannelCommand = new CancellableCommand(ShowCreateChannel));
        }

        public override void UnregisterCommands()
        {
            // The exact instances stored during registration are unregistered here.
            AddToCommands.AddNewChannelCommand.Unregister(_addNewChannelCommand);

            AddToCommands.CancelNewChannelCommand.Unregister(_cancelNewChannelCommand);

            AddToCommands.CancelCopyContentCommand.Unregister(_cancelCopyContentCommand);

            AddToCommands.CopyContentCommand.Unregister(_copyContentCommand);

            AddToCommands.MoveContentCommand.Unregister(_moveContentCommand);

            AddToCommands.OnAddNewChannelCommand.Unregister(_onAddNewChannelCommand);
        }

        /// <summary>
        /// Initializes class members.
        /// </summary>
        private void InitializeServices()
        {
        }

        /// <summary>
        /// Adds the available channels the user can write to
        /// </summary>
        private async Task AddAvailableChannels(CancellationToken ct = default)
        {
            var channels = await ChannelService.GetAllWriteAsync(ct);

            foreach (var channel in channels)
            {
                // The list leaves out the channel the content already lives in, along with any
                // writable channel the user is not subscribed to.
                if (channel.Id != ViewModel.CurrentChannel.Id && channel.IsSubscribed)
                {
                    ViewModel.AddChannel(new ChannelViewModel(channel));
                }
            }
        }

        /// <summary>
        /// Occurs when the move button is pushed.
        /// </summary>
        private void OnMoveContent()
        {
            // The flag must be set before DialogResult, because assigning DialogResult closes the
            // dialog. The caller reads the flag once the dialog returns.
            ViewModel.MoveContentSelected = true;
            OnUnload();
            View.DialogResult = true;
        }

        /// <summary>
        /// Occurs when the copy button is pushed.
        /// </summary>
        private void OnCopyContent()
        {
            // The flag is cleared explicitly so a reused view model cannot carry over an earlier
            // Move choice.
            ViewModel.MoveContentSelected = false;

            OnUnload();
            View.DialogResult = true;
        }

        /// <summary>
        /// Occurs when the cancel button is pushed
        /// </summary>
        private void OnCancelNewChannel()
        {
            // Clearing the name and hiding the entry returns the dialog to channel selection.
            // Cancelling the token also ends any load still running with it.
            ViewModel.NewChannel.Name = string.Empty;
            ViewModel.IsCreatingChannel = false;
            ViewModel.CancellationToken.Cancel();
        }

        /// <summary>
        /// Occurs when the cancel button is pushed for a copy content.
        /// </summary>
        private void OnCancelCopyContent()
        {
            // Clearing the destination means a caller that ignores DialogResult still finds no
            // target.
            ViewModel.DestinationChannel = null;
            View.DialogResult = false;
            ViewModel.CancellationToken.Cancel();
        }

        /// <summary>
        /// Occurs when the add channel button is pushed.
        /// </summary>
        private async void OnAddNewChannel(CancellationToken ct = default)
        {
            var authResult = await AuthorizationService.AuthorizeAsync(AuthorizeActivities.CreateChannel, new CreateChannelAuthArgs() { Credentials = ApplicationContext.LocalCredentials }, ct);

            // When creation is not authorized, nothing is created. The upgrade alert appears only
            // if the result carries an alert type.
            if (!ShowUpgradeAlert(authResult))
                return;

            Status = Status.Busy;

            // The typed name is captured before NewChannel is replaced. The entry then keeps the
            // name, and the list can scroll to the new channel by that name.
            var searchText = ViewModel.NewChannel.Name;
            await CreateChannel(ViewModel.NewChannel);
            ViewModel.NewChannel = new CreateChannelViewModel() { Name = searchText };

            View.ScrollToItem(searchText);
            ViewModel.IsCreatingChannel = false;
            Status = Status.NotBusy;
        }

        /// <summary>
        /// Shows the new channel entry when the user may create a channel.
        /// </summary>
        private async void ShowCreateChannel(CancellationToken ct = default)
        {
            var authResult = await AuthorizationService.AuthorizeAsync(AuthorizeActivities.CreateChannel, new CreateChannelAuthArgs() { Credentials = ApplicationContext.LocalCredentials }, ct);

            if (!ShowUpgradeAlert(authResult))
                return;

            ViewModel.IsCreatingChannel = true;
        }

        private async Task CreateChannel(CreateChannelViewModel cvm)
        {
            // The channel object is built from the entered name and description for the locally
            // signed-in user.
            var channel = ChannelService.ChannelFactory.CreateChannel(cvm.Name, cvm.Description, false, ApplicationContext.LocalCredentials.AvailUserId, ApplicationContext.LocalCredentials.Email);

            try
            {
                //Create the channel

            if (await ChannelService.CreateChannelAsync(channel, ct: default))
            {
                //Update the roles of this user in the newly created channel
                await AuthorizationService.AuthorizeAsync(AuthorizeActivities.LoadClaims, new LoadClaimsAuthArgs() { Credentials = ApplicationContext.LocalCredentials, TargetChannel = channel });

                // The new channel is marked as a favorite and saved as pinned, so it shows up
                // pinned both here and in later sessions.
                var channelVm = new ChannelViewModel(channel) { IsFavorite = true };
                UserSettingsHelper.SavePinnedChannel(channel.Id);

                ViewModel.AddChannel(channelVm);
                // The selection is looked up by Id among AvailableChannels, so the destination is
                // the entry the list actually holds. If nothing matches, the result is null.
                ViewModel.DestinationChannel = ViewModel.AvailableChannels.FirstOrDefault(x => x.Id == channelVm.Id);

                //Tell the rest of the app that a channel was added.
                EventAggregator.GetEvent<Hydrogen.Net.Core.Events.ChannelEvents.AddChannel>().Publish(channel);
            }
            else
            {
                // A false result from the create call is reported to the user as a name that is
                // not unique.
                Controls.MessageBox.Show(Application.Current.MainWindow, Resources.Label_error, Resources.Label_channel_name_must_be_unique, MessageBoxButton.OK);
            }
            }
            catch(OperationCanceledException)
            { }
        }

        /// <summary>
        /// Shows the upgrade alert when the activity is not authorized.
        /// </summary>
        /// <param name="authResult">The authorization result</param>
        /// <returns>True if the activity is authorized</returns>
        private bool ShowUpgradeAlert(IAuthorizationResult authResult)
        {
            // A denied result with no alert type fails silently, and the caller simply stops.
            if (!authResult.Result && authResult.AlertType != AlertTypes.None)
            {
                new UpgradeAvailAlert(ErrorCodeMapService, authResult)
                {
                    Owner = Application.Current.MainWindow,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                }.ShowDialog();
            }

            // Authorization decides the outcome whether or not an alert was shown.
            return authResult.Result;
        }

        #endregion

    }
}
