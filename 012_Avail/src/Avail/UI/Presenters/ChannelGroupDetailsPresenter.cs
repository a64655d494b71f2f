using System;
using System.Windows.Input;
using Avail.UI.Commands;
using Avail.UI.ViewModels;
using Avail.UI.Views;
using AVAIL.Infrastructure;
using AVAIL.Infrastructure.Events;
using AVAIL.Infrastructure.Interfaces;
using static Hydrogen.Net.Core.Events.ChannelEvents;

namespace Avail.UI.Presenters
{
    /// <summary>
    /// Details of a channel group in the side panel; saves a new or edited group.
    /// </summary>
    public class ChannelGroupDetailsPresenter : PresenterBase<ChannelGroupDetailsView, ManageChannelGroupViewModel>
    {
        private readonly IChannelGroupService _channelGroupService;

        private ICommand _saveCommand;

        public ChannelGroupDetailsPresenter(IErrorCodeMapService errorCodeMapService, IChannelGroupService channelGroupService) : base(errorCodeMapService)
        {
            _channelGroupService = channelGroupService;
            OnInitialize();
        }

        public override void RegisterCommands()
        {
            ChannelGroupDetailsCommands.SaveCommand.Register(_saveCommand = new RelayCommand(OnSave));
        }

        public override void UnregisterCommands()
        {
            ChannelGroupDetailsCommands.SaveCommand.Unregister(_saveCommand);
        }

        public void SetChannelGroup(ChannelGroupViewModel group)
        {
            ViewModel.SelectedChannelGroup = group;
        }

        /// <summary>
        /// A group without an id is created, any other is updated.
        /// </summary>
        private async void OnSave()
        {
            var group = ViewModel.SelectedChannelGroup;
            if (group == null)
            {
                return;
            }
            try
            {
                var model = new ChannelGroup
                {
                    Id = group.Id,
                    Name = group.GroupName,
                    Description = group.Description,
                    Color = group.Color,
                    TextColor = group.TextColor,
                    SortOrder = group.SortOrder
                };
                // An edited group keeps its channels; a new one has none yet.
                model.Channels = group.ChannelGroup?.Channels ?? model.Channels;
                var saved = group.Id == Guid.Empty
                    ? await _channelGroupService.CreateChannelGroupAsync(model)
                    : await _channelGroupService.UpdateChannelGroupAsync(model);
                if (saved != null)
                {
                    group.UpdateViewModel(saved);
                    EventAggregator.GetEvent<RefreshChannelContent>().Publish(new RefreshChannelContentArgs());
                }
            }
            catch (Exception e)
            {
                LOG.Error("Failed to save the channel group - ERROR ", e);
            }
        }
    }
}
