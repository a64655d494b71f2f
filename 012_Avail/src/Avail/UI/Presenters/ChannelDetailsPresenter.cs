using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Avail.UI.Commands;
using Avail.UI.ViewModels;
using Avail.UI.Views;
using AVAIL.Infrastructure.Events;
using AVAIL.Infrastructure.Interfaces;
using static Hydrogen.Net.Core.Events.ChannelEvents;
using static Hydrogen.Net.Core.Events.NavigationEvents;

namespace Avail.UI.Presenters
{
    /// <summary>
    /// Details of a channel in the side panel: name, description, download folder and shared
    /// users; saves the edits through the channel service.
    /// </summary>
    internal class ChannelDetailsPresenter : PresenterBase<ChannelPropertiesView, ChannelDetailsViewModel>
    {
        private readonly IChannelService _channelService;
        private readonly SharePresenter _sharePresenter;

        private ICommand _saveChannelCommand;
        private ICommand _openBrowseFolderCommand;
        private ICommand _editUsersCommand;

        public ChannelDetailsPresenter(IErrorCodeMapService errorCodeMapService, IChannelService channelService, SharePresenter sharePresenter) : base(errorCodeMapService)
        {
            _channelService = channelService;
            _sharePresenter = sharePresenter;
            OnInitialize();
        }

        public override void RegisterCommands()
        {
            ChannelDetailsCommands.SaveChannelCommand.Register(_saveChannelCommand = new RelayCommand(OnSaveChannel));
            ChannelDetailsCommands.OpenBrowseFolderCommand.Register(_openBrowseFolderCommand = new RelayCommand(OnOpenBrowseFolder));
            ChannelDetailsCommands.EditUsersCommand.Register(_editUsersCommand = new RelayCommand(OnEditUsers));
        }

        public override void UnregisterCommands()
        {
            ChannelDetailsCommands.SaveChannelCommand.Unregister(_saveChannelCommand);
            ChannelDetailsCommands.OpenBrowseFolderCommand.Unregister(_openBrowseFolderCommand);
            ChannelDetailsCommands.EditUsersCommand.Unregister(_editUsersCommand);
        }

        /// <summary>
        /// Shows the channel and loads the users it is shared with.
        /// </summary>
        public async Task SetChannel(IChannel channel)
        {
            ViewModel.SetChannel(channel);
            try
            {
                ViewModel.PopulateUsersList(await _channelService.GetSharedUsersAsync(channel));
            }
            catch (Exception e)
            {
                LOG.Error("Failed to load the shared users - ERROR ", e);
            }
        }

        private async void OnSaveChannel()
        {
            try
            {
                if (ViewModel.Channel == null)
                {
                    return;
                }
                if (await _channelService.UpdateAsync(ViewModel.Channel, ViewModel.Name, ViewModel.Description, ViewModel.DownloadLocation))
                {
                    EventAggregator.GetEvent<HasChanges>().Publish(ViewModel.Channel);
                }
            }
            catch (Exception e)
            {
                LOG.Error("Failed to save the channel - ERROR ", e);
            }
        }

        private void OnOpenBrowseFolder()
        {
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog { SelectedPath = ViewModel.DownloadLocation ?? string.Empty })
            {
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    ViewModel.DownloadLocation = dialog.SelectedPath;
                }
            }
        }

        private void OnEditUsers()
        {
            if (ViewModel.Channel == null)
            {
                return;
            }
            _sharePresenter.SetChannel(ViewModel.Channel);
            EventAggregator.GetEvent<FullViewOpenEvent>().Publish(_sharePresenter);
        }
    }
}
