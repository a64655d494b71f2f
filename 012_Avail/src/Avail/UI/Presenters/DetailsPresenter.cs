using System;
using System.Windows.Input;
using Avail.UI.Commands;
using Avail.UI.ViewModels;
using Avail.UI.Views;
using AVAIL.Infrastructure.Events;
using AVAIL.Infrastructure.Interfaces;
using static Hydrogen.Net.Core.Events.ChannelEvents;
using static Hydrogen.Net.Core.Events.ContentEvents;

namespace Avail.UI.Presenters
{
    /// <summary>
    /// The details side panel: shows the details of the selected content, channel or channel group
    /// through the matching sub-presenter.
    /// </summary>
    internal class DetailsPresenter : SidePanelPresenterBase<DetailsView, DetailsViewModel>
    {
        private ICommand _selectionChangeCommand;

        public DetailsPresenter(IErrorCodeMapService errorCodeMapService) : base(errorCodeMapService)
        {
            SidePanelMode = SidePanelMode.Details;
            OnInitialize();
        }

        public void AddChannelDetailsPresenter(ChannelDetailsPresenter presenter)
        {
            ViewModel.ChannelDetailsPresenter = presenter;
        }

        public void AddContentDetailsPresenter(ContentDetailsPresenter presenter)
        {
            ViewModel.ContentDetailsPresenter = presenter;
        }

        public void AddChannelGroupDetailsPresenter(ChannelGroupDetailsPresenter presenter)
        {
            ViewModel.ChannelGroupDetailsPresenter = presenter;
        }

        public override void RegisterCommands()
        {
            DetailsCommands.SelectionChangeCommand.Register(_selectionChangeCommand = new RelayCommand<object>(OnSelectionChange));
        }

        public override void UnregisterCommands()
        {
            DetailsCommands.SelectionChangeCommand.Unregister(_selectionChangeCommand);
        }

        protected override void RegisterEvents()
        {
            EventAggregator.GetEvent<Hydrogen.Net.Core.Events.ChannelEvents.SelectionChange>().TrySubscribe(ChannelSelectionChangeHandler, ThreadOption.UIThread);
            EventAggregator.GetEvent<Hydrogen.Net.Core.Events.ContentEvents.SelectionChange>().TrySubscribe(ContentSelectionChangeHandler, ThreadOption.UIThread);
        }

        protected override void UnregisterEvents()
        {
            EventAggregator.GetEvent<Hydrogen.Net.Core.Events.ChannelEvents.SelectionChange>().Unsubscribe(ChannelSelectionChangeHandler);
            EventAggregator.GetEvent<Hydrogen.Net.Core.Events.ContentEvents.SelectionChange>().Unsubscribe(ContentSelectionChangeHandler);
        }

        /// <summary>
        /// A channel group, a channel or content chosen in a view; anything else clears the panel.
        /// </summary>
        private void OnSelectionChange(object selection)
        {
            switch (selection)
            {
                case ChannelGroupViewModel group when ViewModel.ChannelGroupDetailsPresenter != null:
                    ViewModel.ChannelGroupDetailsPresenter.SetChannelGroup(group);
                    View.DetailsMainControl.Content = ViewModel.ChannelGroupDetailsPresenter.View;
                    break;
                case ChannelViewModel channel:
                    ChannelSelectionChangeHandler(channel.Channel);
                    break;
                case IChannel channel:
                    ChannelSelectionChangeHandler(channel);
                    break;
                default:
                    ViewModel.Reset();
                    View.DetailsMainControl.Content = null;
                    break;
            }
        }

        private async void ChannelSelectionChangeHandler(IChannel channel)
        {
            try
            {
                if (channel == null || ViewModel.ChannelDetailsPresenter == null)
                {
                    return;
                }
                View.DetailsMainControl.Content = ViewModel.ChannelDetailsPresenter.View;
                await ViewModel.ChannelDetailsPresenter.SetChannel(channel);
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
        }

        private void ContentSelectionChangeHandler(ContentSelectionArgs args)
        {
            if (ViewModel.ContentDetailsPresenter != null)
            {
                View.DetailsMainControl.Content = ViewModel.ContentDetailsPresenter.View;
            }
        }
    }
}
