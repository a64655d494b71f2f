using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Avail.UI.Commands;
using Avail.UI.UserSettings;
using Avail.UI.ViewModels;
using Avail.UI.Views;
using AVAIL.Infrastructure.Events;
using AVAIL.Infrastructure.Interfaces;
using AVAIL.Infrastructure.Models;
using Hydrogen.Net.Core.Events;
using Hydrogen.Net.Core.Models;
using static Hydrogen.Net.Core.Events.ChannelEvents;

namespace Avail.UI.Presenters
{
    /// <summary>
    /// The home view: every channel the user is subscribed to and the channel groups, with
    /// favourites, hidden channels and group editing.
    /// </summary>
    public class CrossChannelPresenter : PresenterBase<CrossChannelView, CrossChannelViewModel>
    {
        private readonly IChannelService _channelService;
        private readonly IChannelGroupService _channelGroupService;
        private readonly ILinkService _linkService;
        private readonly SearchPresenter _searchPresenter;

        private ICommand _channelSelectionCommand;
        private ICommand _channelFavoriteCommand;
        private ICommand _showHiddenChannelsCommand;
        private ICommand _createChannelGroupCommand;
        private ICommand _addToChannelGroupCommand;
        private ICommand _removeFromChannelGroupCommand;
        private ICommand _deleteChannelGroupCommand;
        private ICommand _showEditChannelGroupCommand;
        private ICommand _showHideChannelCommand;
        private ICommand _getLinkCommand;
        private ICommand _showEditChannelCommand;

        public CrossChannelPresenter(IErrorCodeMapService errorCodeMapService, IChannelService channelService, IChannelGroupService channelGroupService, ILinkService linkService, SearchPresenter searchPresenter) : base(errorCodeMapService)
        {
            _channelService = channelService;
            _channelGroupService = channelGroupService;
            _linkService = linkService;
            _searchPresenter = searchPresenter;
            OnInitialize();
        }

        public override void RegisterCommands()
        {
            CrossChannelCommands.ChannelSelectionCommand.Register(_channelSelectionCommand = new RelayCommand<ChannelViewModel>(OnChannelSelection));
            CrossChannelCommands.ChannelFavoriteCommand.Register(_channelFavoriteCommand = new RelayCommand<ChannelViewModel>(OnChannelFavorite));
            CrossChannelCommands.ShowHiddenChannelsCommand.Register(_showHiddenChannelsCommand = new RelayCommand<bool>(ViewModel.SetShowHiddenChannels));
            CrossChannelCommands.CreateChannelGroupCommand.Register(_createChannelGroupCommand = new RelayCommand(OnCreateChannelGroup));
            CrossChannelCommands.AddToChannelGroupCommand.Register(_addToChannelGroupCommand = new RelayCommand<ChannelGroupViewModel>(OnAddToChannelGroup));
            CrossChannelCommands.RemoveFromChannelGroupCommand.Register(_removeFromChannelGroupCommand = new RelayCommand<ChannelGroupViewModel>(OnRemoveFromChannelGroup));
            CrossChannelCommands.DeleteChannelGroupCommand.Register(_deleteChannelGroupCommand = new RelayCommand<ChannelGroupViewModel>(OnDeleteChannelGroup));
            CrossChannelCommands.ShowEditChannelGroupCommand.Register(_showEditChannelGroupCommand = new RelayCommand<ChannelGroupViewModel>(OnShowEditChannelGroup));
            CrossChannelCommands.ShowHideChannelCommand.Register(_showHideChannelCommand = new RelayCommand<ChannelViewModel>(OnShowHideChannel));
            MainChannelsCommand.GetLinkCommand.Register(_getLinkCommand = new RelayCommand<ChannelViewModel>(OnGetLink));
            CrossChannelCommands.ShowEditChannelCommand.Register(_showEditChannelCommand = new RelayCommand(OnShowEditChannel));
        }

        public override void UnregisterCommands()
        {
            CrossChannelCommands.ChannelSelectionCommand.Unregister(_channelSelectionCommand);
            CrossChannelCommands.ChannelFavoriteCommand.Unregister(_channelFavoriteCommand);
            CrossChannelCommands.ShowHiddenChannelsCommand.Unregister(_showHiddenChannelsCommand);
            CrossChannelCommands.CreateChannelGroupCommand.Unregister(_createChannelGroupCommand);
            CrossChannelCommands.AddToChannelGroupCommand.Unregister(_addToChannelGroupCommand);
            CrossChannelCommands.RemoveFromChannelGroupCommand.Unregister(_removeFromChannelGroupCommand);
            CrossChannelCommands.DeleteChannelGroupCommand.Unregister(_deleteChannelGroupCommand);
            CrossChannelCommands.ShowEditChannelGroupCommand.Unregister(_showEditChannelGroupCommand);
            CrossChannelCommands.ShowHideChannelCommand.Unregister(_showHideChannelCommand);
            MainChannelsCommand.GetLinkCommand.Unregister(_getLinkCommand);
            CrossChannelCommands.ShowEditChannelCommand.Unregister(_showEditChannelCommand);
        }

        protected override void RegisterEvents()
        {
            EventAggregator.GetEvent<AddChannel>().Subscribe(AddChannelHandler, ThreadOption.UIThread);
            EventAggregator.GetEvent<HasChanges>().Subscribe(HasChangesHandler, ThreadOption.UIThread);
            EventAggregator.GetEvent<AuthenticationStatusChangeEvent>().Subscribe(AuthenticationStatusChangeHandler, ThreadOption.UIThread);
        }

        protected override void UnregisterEvents()
        {
            EventAggregator.GetEvent<AddChannel>().Unsubscribe(AddChannelHandler);
            EventAggregator.GetEvent<HasChanges>().Unsubscribe(HasChangesHandler);
            EventAggregator.GetEvent<AuthenticationStatusChangeEvent>().Unsubscribe(AuthenticationStatusChangeHandler);
        }

        /// <summary>
        /// The channels of the user who just signed in.
        /// </summary>
        private async void AuthenticationStatusChangeHandler(AuthenticationStatusChangeEventArgs args)
        {
            await LoadChannels();
        }

        public override async void OnLoad()
        {
            base.OnLoad();
            await LoadChannels();
        }

        /// <summary>
        /// Reloads the user's channels (hidden ones included) and the channel groups, then applies the user's
        /// favourites, view mode and sort.
        /// </summary>
        public async Task LoadChannels()
        {
            try
            {
                if (!Hydrogen.Net.Services.ApplicationContext.LocalCredentials.IsAuthenticated)
                {
                    return;
                }
                var channels = await _channelService.GetAllAsync();
                var groups = await _channelGroupService.GetChannelGroupsAsync();

                ViewModel.ClearChannels();
                ViewModel.AddChannels(channels.Select(channel => new ChannelViewModel(channel)));
                ViewModel.AddChannelGroups(groups);
                ViewModel.SetUserSettings(UserSettingsHelper.GetMainViewMode(), UserSettingsHelper.GetMainIconRatio(), UserSettingsHelper.GetPinnedChannels(), UserSettingsHelper.GetCrossChannelSortSettings());

                // The search box offers the same channels and groups, and the add-in applications.
                var applications = await _searchPresenter.AddinApplicationService.GetAsync();
                _searchPresenter.LoadSearchableItems(ViewModel.Channels, ViewModel.ChannelGroups, applications.Select(application => new ApplicationViewModel(application)));
            }
            catch (Exception e)
            {
                LOG.Error("Failed to load the channels - ERROR ", e);
            }
        }

        private void AddChannelHandler(IChannel channel)
        {
            ViewModel.AddChannels(new[] { new ChannelViewModel(channel) });
        }

        /// <summary>
        /// A palette lens's refresh publishes HasChanges with no channel: there is no row to update.
        /// </summary>
        private void HasChangesHandler(IChannel channel)
        {
            if (channel != null)
            {
                ViewModel.UpdateChannel(channel);
            }
        }

        private void OnChannelSelection(ChannelViewModel channel)
        {
            MainChannelsCommand.ChannelSelectionCommand.TryExecute(channel);
        }

        /// <summary>
        /// Favourites are the pinned channels of the user settings.
        /// </summary>
        private void OnChannelFavorite(ChannelViewModel channel)
        {
            var isFavorite = !UserSettingsHelper.GetPinnedChannels().Contains(channel.Channel.Id);
            if (isFavorite)
            {
                UserSettingsHelper.SavePinnedChannel(channel.Channel.Id);
            }
            else
            {
                UserSettingsHelper.RemovePinnedChannel(channel.Channel.Id);
            }
            ViewModel.SetFavorite(channel.Channel.Id, isFavorite);
        }

        /// <summary>
        /// Hiding a channel unsubscribes it; the row takes the server's state, so the hidden
        /// channels filter hides or shows it.
        /// </summary>
        private async void OnShowHideChannel(ChannelViewModel channel)
        {
            try
            {
                ViewModel.UpdateChannel(await _channelService.SetIsSubscribedGetChannelAsync(channel.Channel, !channel.IsSubscribed));
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
        }

        private async void OnGetLink(ChannelViewModel channel)
        {
            await ChannelPresenter.CopyLinkAsync(_linkService, channel.Id);
        }

        private void OnShowEditChannel()
        {
            SidePanelCommands.OpenPanelCommand.TryExecute(SidePanelMode.Details);
            DetailsCommands.SelectionChangeCommand.TryExecute(ViewModel.SelectedChannel);
        }

        /// <summary>
        /// A new group is filled in and saved in the details side panel, like an edited one.
        /// </summary>
        private void OnCreateChannelGroup()
        {
            OnShowEditChannelGroup(new ChannelGroupViewModel());
        }

        private async void OnAddToChannelGroup(ChannelGroupViewModel group)
        {
            await ChangeGroup(group, true);
        }

        private async void OnRemoveFromChannelGroup(ChannelGroupViewModel group)
        {
            await ChangeGroup(group, false);
        }

        /// <summary>
        /// Adds the selected channel to the group or removes it from the group.
        /// </summary>
        private async Task ChangeGroup(ChannelGroupViewModel group, bool add)
        {
            try
            {
                var channel = ViewModel.GetCurrentChannelLink();
                if (group == null || channel == null)
                {
                    return;
                }
                var updated = add
                    ? await _channelGroupService.AddChannelAsync(group.Id, channel.Id)
                    : await _channelGroupService.RemoveChannelAsync(group.Id, channel.Id);
                if (updated != null)
                {
                    ViewModel.UpdateChannelGroup(updated);
                }
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
        }

        private async void OnDeleteChannelGroup(ChannelGroupViewModel group)
        {
            try
            {
                if (group != null && await _channelGroupService.DeleteChannelGroupAsync(group.Id))
                {
                    await LoadChannels();
                }
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
        }

        /// <summary>
        /// The group is edited in the details side panel.
        /// </summary>
        private void OnShowEditChannelGroup(ChannelGroupViewModel group)
        {
            SidePanelCommands.OpenPanelCommand.TryExecute(SidePanelMode.ChannelGroupDetails);
            DetailsCommands.SelectionChangeCommand.TryExecute(group);
        }
    }
}
