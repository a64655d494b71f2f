/*
 * Holds the state of a dialog that picks a channel to receive content. That state is the candidate
 * channels, the chosen destination, a form for creating a new channel, the creating and move
 * flags, and a status for IStatusProvider. The constructor prepares AvailableChannels. AddChannel
 * fills it without duplicates, and Clear empties it and resets the flags between uses.
 */
using Avail.UI.Interfaces;
using Hydrogen.Net.Services;
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;

namespace Avail.UI.ViewModels
{
    public class AddToLibraryViewModel : ViewModelBase, IStatusProvider
    {
        private Status _status;

        #region Properties

        public ObservableCollection<ChannelViewModel> AvailableChannels { get; set; }

        public ChannelViewModel CurrentChannel { get; set; }

        private CreateChannelViewModel _newChannel = new CreateChannelViewModel();
        public CreateChannelViewModel NewChannel
        {
            get { return _newChannel; }
            set { Set(ref _newChannel, value); }
        }

        private ChannelViewModel _destinationChannel;
        public ChannelViewModel DestinationChannel
        {
            get { return _destinationChannel; }
            set { Set(ref _destinationChannel, value); }
        }

        private bool _isCreatingChannel;
        public bool IsCreatingChannel
        {
            get { return _isCreatingChannel; }
            set { Set(ref _isCreatingChannel, value); }
        }

        private bool _moveContentSelected;
        public bool MoveContentSelected
        {
            get { return _moveContentSelected; }
            set { Set(ref _moveContentSelected, value); }
        }

        private bool _isMoveVisible;
        public bool IsMoveVisible
        {
            get { return _isMoveVisible; }
            set { Set(ref _isMoveVisible, value); }
        }

        /// <summary>
        /// One source is created per instance. Clear does not replace it, so once it is cancelled
        /// it stays cancelled for the life of this object.
        /// </summary>
        public CancellationTokenSource CancellationToken { get; set; } = new CancellationTokenSource();

        public Status Status
        {
            get { return _status; }
            set { Set(ref _status, value); }
        }

        public Visibility CreateChannelVisibility
        {
            get
            {
                // Looks up the boolean stored under "Channel.SeeCreate" in the local credentials
                // on every read. The create option is shown only when that value is true.
                var seeCreate = Hydrogen.Net.Services.ApplicationContext.LocalCredentials.GetObject<bool>("Channel.SeeCreate");

                return seeCreate ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        #endregion

        #region Constructors

        public AddToLibraryViewModel()
        {
            Initialize();
        }

        #endregion

        #region Methods

        public void AddChannel(ChannelViewModel channel)
        {
            // Duplicates are detected with the view model's Equals. The list notification is
            // raised even when nothing was added.
            if(!AvailableChannels.Contains(channel))
                AvailableChannels.Add(channel);
            NotifyPropertyChanged(nameof(AvailableChannels));
        }

        #endregion
        #region Helper Methods

        /// <summary>
        /// Leaves CurrentChannel, DestinationChannel and NewChannel as they are. Only the list and
        /// the three flags are reset.
        /// </summary>
        public void Clear()
        {
            AvailableChannels.Clear();
            IsCreatingChannel = false;
            MoveContentSelected = false;
            IsMoveVisible = false;
        }

        private void Initialize()
        {
            AvailableChannels = new ObservableCollection<ChannelViewModel>();
        }

        #endregion
    }
}
