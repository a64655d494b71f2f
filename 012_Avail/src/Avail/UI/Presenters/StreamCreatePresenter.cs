using System;
using System.Linq;
using System.Threading.Tasks;
using Avail.Stream;
using Avail.UI.ViewModels;
using Avail.UI.Views;
using AVAIL.Infrastructure.Events;
using AVAIL.Infrastructure.Interfaces;
using static Hydrogen.Net.Core.Events.NavigationEvents;
using static Hydrogen.Net.Core.Events.StreamEvents;

namespace Avail.UI.Presenters
{
    /// <summary>
    /// Creating or editing a stream definition of a stream server (full view); a saved
    /// definition is announced with StreamCreateEvent.
    /// </summary>
    public class StreamCreatePresenter : PresenterBase<StreamCreateView, StreamCreateViewModel>
    {
        private readonly IStreamService _streamService;
        private readonly IChannelService _channelService;
        private StreamServerViewModel _streamServer;

        public StreamCreatePresenter(IErrorCodeMapService errorCodeMapService, IStreamService streamService, IChannelService channelService) : base(errorCodeMapService)
        {
            _streamService = streamService;
            _channelService = channelService;
            OnInitialize();
            ViewModel.SaveCommand = new RelayCommand(async () => await Save());
            ViewModel.CancelCommand = new RelayCommand(Close);
        }

        /// <summary>
        /// The channels the user may write to are the ones a stream can fill.
        /// </summary>
        public async Task LoadChannelsAsync()
        {
            try
            {
                var channels = await _channelService.GetAllWriteAsync();
                ViewModel.Channels.Clear();
                foreach (var channel in channels)
                {
                    ViewModel.Channels.Add(new ChannelViewModel(channel));
                }
            }
            catch (Exception e)
            {
                LOG.Error("Failed to load the channels - ERROR ", e);
            }
        }

        public void SetStreamServer(StreamServerViewModel streamServer)
        {
            _streamServer = streamServer;
        }

        /// <summary>
        /// Edits a copy of the definition, so cancelling leaves the listed one unchanged.
        /// </summary>
        public void SetStreamDefinition(StreamDefinitionViewModel streamDefinition)
        {
            ViewModel.Definition = new StreamDefinitionViewModel((StreamDefinition)streamDefinition);
            ViewModel.IsEdit = true;
        }

        /// <summary>
        /// Called before the view is shown: a definition not set for editing starts empty.
        /// </summary>
        public void SetAsActive()
        {
            if (!ViewModel.IsEdit)
            {
                ViewModel.Definition = new StreamDefinitionViewModel();
            }
            ViewModel.Definition.StreamServer = _streamServer;
        }

        private async Task Save()
        {
            try
            {
                ViewModel.IsBusy = true;
                var saved = await _streamService.SaveAsync((StreamDefinition)ViewModel.Definition);
                EventAggregator.GetEvent<StreamCreateEvent>().Publish(saved);
                Close();
            }
            catch (Exception e)
            {
                LOG.Error("Failed to save the stream definition - ERROR ", e);
            }
            finally
            {
                ViewModel.IsBusy = false;
            }
        }

        private void Close()
        {
            ViewModel.IsEdit = false;
            EventAggregator.GetEvent<FullViewCloseEvent>().Publish();
        }
    }
}
