using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Avail.UI.Commands;
using Avail.UI.ViewModels;
using Avail.UI.Views;
using AVAIL.Infrastructure.Interfaces;

namespace Avail.UI.Presenters
{
    /// <summary>
    /// The dialog that picks where content is copied or moved to: one of the channels the user
    /// may write to, or one of the palettes.
    /// </summary>
    public class AddContentToPresenter : DialogPresenterBase<AddContentToView, AddContentToViewModel>
    {
        private readonly IChannelService _channelService;
        private readonly IPaletteService _paletteService;
        private ICommand _copyContentCommand;
        private ICommand _moveContentCommand;
        private ICommand _cancelCopyContentCommand;

        public AddContentToPresenter(IErrorCodeMapService errorCodeMapService, IChannelService channelService, IPaletteService paletteService) : base(errorCodeMapService)
        {
            _channelService = channelService;
            _paletteService = paletteService;
            OnInitialize();
        }

        /// <summary>
        /// Copy and move need a destination; move only where the content may be moved.
        /// </summary>
        public override void RegisterCommands()
        {
            AddToCommands.CopyContentCommand.Register(_copyContentCommand = new RelayCommand(() => OnChoose(false), () => ViewModel.Destination != null));
            AddToCommands.MoveContentCommand.Register(_moveContentCommand = new RelayCommand(() => OnChoose(true), () => ViewModel.Destination != null && ViewModel.CanMoveContent));
            AddToCommands.CancelCopyContentCommand.Register(_cancelCopyContentCommand = new RelayCommand(() => View.DialogResult = false));
        }

        public override void UnregisterCommands()
        {
            AddToCommands.CopyContentCommand.Unregister(_copyContentCommand);
            AddToCommands.MoveContentCommand.Unregister(_moveContentCommand);
            AddToCommands.CancelCopyContentCommand.Unregister(_cancelCopyContentCommand);
        }

        /// <summary>
        /// IsMove is set before DialogResult, which closes the dialog.
        /// </summary>
        private void OnChoose(bool move)
        {
            ViewModel.IsMove = move;
            View.DialogResult = true;
        }

        /// <summary>
        /// Fills the list for the mode; the current channel is the source of the content.
        /// </summary>
        public async Task LoadAsync(AddToType mode, IChannel currentChannel, bool canMoveContent)
        {
            ViewModel.SetMode(mode, canMoveContent);
            if (currentChannel != null)
            {
                ViewModel.SetCurrentChannel(currentChannel);
            }
            try
            {
                if (mode == AddToType.Channel)
                {
                    ViewModel.SetChannels(await _channelService.GetAllWriteAsync());
                    ViewModel.BuildListItemsWithChannels();
                }
                else
                {
                    ViewModel.SetPalettes(await _paletteService.GetPalettesAsync());
                    ViewModel.BuildListItemsWithPalettes();
                }
            }
            catch (Exception e)
            {
                LOG.Error("Failed to load the destinations - ERROR ", e);
            }
        }

        /// <summary>
        /// Shows the dialog; the chosen destination, or null when it was cancelled.
        /// </summary>
        public AddContentToItemViewModel GetDestination(Window owner)
        {
            return ShowDialog(owner) == true ? ViewModel.Destination : null;
        }
    }
}
