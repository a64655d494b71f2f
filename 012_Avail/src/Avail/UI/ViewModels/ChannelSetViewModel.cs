/*
 * Base list view model for a tab of channels. It keeps an AsyncObservableCollection of channel
 * view models that also serves as the tab's HeaderList, along with the current and selected
 * channel, a status and panel flags. Channels are added without duplicates, and disposal clears
 * each listed channel before the base class disposes.
 */
using AVAIL.Infrastructure.Interfaces;
using Avail.UI.Helpers;
using Avail.UI.Interfaces;
using Hydrogen.Net.Core;
using System;
using System.Linq;

namespace Avail.UI.ViewModels
{
    public class ChannelSetViewModel : TabItemListViewModel<ChannelViewModel>
    {
        private ChannelViewModel _currentSelectedChannel;

        private ChannelViewModel _currentChannel;

        public AsyncObservableCollection<ChannelViewModel> Channels { get; set; }

        public ChannelViewModel CurrentChannel
        {
            get
            {
                return _currentChannel;
            }
            // Only this class and its subclasses can change the current channel; callers outside
            // read it.
            protected set
            {
                Set(ref _currentChannel, value);
            }
        }

        public ChannelViewModel CurrentSelectedChannel
        {
            get
            {
                return _currentSelectedChannel;
            }
            set
            {
                Set(ref _currentSelectedChannel, value);
            }
        }

        private Status _status = Status.NotBusy;
        public Status Status
        {
            get
            {
                return _status;
            }
            set => Set(ref _status, value);
        }

        private bool _sidePanelIsOpen;
        public bool SidePanelIsOpen
        {
            get { return _sidePanelIsOpen; }
            set
            {
                Set(ref _sidePanelIsOpen, value);
            }
        }

        private bool _isSingleSelect;
        public bool IsSingleSelect
        {
            get { return _isSingleSelect; }
            set
            {
                Set(ref _isSingleSelect, value);
            }
        }

        public ChannelSetViewModel() : base("Resources/Images/avail_ico.png", Properties.Resources.Label_channels)
        {
            Channels = new AsyncObservableCollection<ChannelViewModel>();
            // Both names refer to the same collection, so channels added through AddChannel appear
            // directly in the header list.
            HeaderList = Channels;

            Status = Status.NotBusy;
        }

        public void AddChannel(ChannelViewModel channel)
        {
            // Contains uses the element equality of the collection, so adding the same view model
            // twice leaves a single entry.
            if (!Channels.Contains(channel))
            {
                Channels.Add(channel);
            }
        }

        protected override void Dispose(bool isDisposing)
        {
            DisposeHeaderList();
            base.Dispose(isDisposing);
        }

        public override void DisposeHeaderList()
        {
            // Each channel is cleared and not disposed here.
            foreach (var channelVM in HeaderList)
            {
                channelVM.Clear();
            }
        }
    }
}
