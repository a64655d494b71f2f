using System;
using System.Threading.Tasks;
using System.Windows;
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

        public AddContentToPresenter(IErrorCodeMapService errorCodeMapService, IChannelService channelService, IPaletteService paletteService) : base(errorCodeMapService)
        {
            _channelService = channelService;
            _paletteService = paletteService;
            OnInitialize();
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
