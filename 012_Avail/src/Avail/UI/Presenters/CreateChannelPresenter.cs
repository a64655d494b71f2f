/*
 * Runs the create-channel dialog. It registers a cancel command and a create command, and each one
 * ends the dialog by setting the view's DialogResult. Cancel always sets it to false. Create sets
 * it to true only when the view model holds a name that is not blank. The RelayCommand instances
 * are kept in fields so that UnregisterCommands can remove the same objects it registered.
 */
using System.Windows.Input;
using AVAIL.Infrastructure.Interfaces;
using Avail.UI.Commands;
using Avail.UI.Controls;
using Avail.UI.Interfaces;
using Avail.UI.ViewModels;
using Avail.UI.Views;

namespace Avail.UI.Presenters
{
    internal class CreateChannelPresenter : DialogPresenterBase<CreateChannelView, CreateChannelViewModel>
    {
        public IChannelService ChannelService { get; set; }

        private ICommand _cancelCommand;
        private bool _canCancelExecute = true;

        private ICommand _createChannelCommand;
        private bool _canCreateChannelExecute = true;

        public CreateChannelPresenter(IErrorCodeMapService errorCodeMapService, IChannelService channelService) : base(errorCodeMapService)
        {
            ChannelService = channelService;

            // OnInitialize runs only after ChannelService is assigned, so InitializeServices can
            // already use the service.
            OnInitialize();
        }

        public override void OnInitialize()
        {
            base.OnInitialize();

            InitializeServices();
        }

        private void InitializeServices()
        {
        }

        public override void RegisterCommands()
        {
            // The assignment inside the call keeps the command instance, which UnregisterCommands
            // later passes back to Unregister.
            CreateChannelCommands.CancelCommand.Register(_cancelCommand = new RelayCommand(CancelExecute, CanCancelExecute));

            CreateChannelCommands.CreateChannelCommand.Register(_createChannelCommand = new RelayCommand(CreateChannelExecute, CanCreateChannelExecute));
        }

        public override void UnregisterCommands()
        {
            CreateChannelCommands.CancelCommand.Unregister(_cancelCommand);

            CreateChannelCommands.CreateChannelCommand.Unregister(_createChannelCommand);
        }

        public bool CanCancelExecute()
        {
            return _canCancelExecute;
        }

        public bool CanCreateChannelExecute()
        {
            return _canCreateChannelExecute;
        }

        public void CancelExecute()
        {
            // Setting DialogResult on a window opened with ShowDialog closes it, and ShowDialog
            // returns this value.
            View.DialogResult = false;
        }

        public void CreateChannelExecute()
        {
            // A whitespace-only name counts as empty. Because DialogResult is not set, the dialog
            // stays open after the message.
            if (string.IsNullOrWhiteSpace(ViewModel.Name))
            {
                MessageBox.Show(View, Properties.Resources.Label_error, Properties.Resources.Label_channel_name_cannot_be_empty);

                return;
            }

            View.DialogResult = true;
        }
        public bool CanEditRow()
        {
            return true;
        }
    }
}
