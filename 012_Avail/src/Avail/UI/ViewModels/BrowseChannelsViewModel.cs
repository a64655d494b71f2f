/*
 * Holds the state behind a tab item labelled with the marketplace text and icon passed to the base
 * class. Callers fill and empty a bindable list of channel view models through AddChannel,
 * RemoveChannel and ClearChannels. Paging, progress, selection, icon size and header visibility
 * are kept as properties that raise change notifications through Set. The constructor binds the
 * tab header's visibility to MarketplaceVisibility, so the header stays collapsed until that
 * property is changed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Data;

namespace Avail.UI.ViewModels
{
    public class BrowseChannelsViewModel : TabItemViewModel
    {

        #region Private Members

        /// <summary>
        /// Starting value for IconRatio; only its setter changes it afterwards.
        /// </summary>
        private double _iconRatio = 1.6;
        private string _progressMessage = string.Empty;
        private Guid _currentUser;
        private ChannelViewModel _selectedChannel;
        private int _numPagesLoaded = 0;
        private string _pagingState;
        private int _progressPercentage = 0;

        /// <summary>
        /// Starts collapsed, and the header binding made in the constructor reads it, so the header
        /// is hidden until a caller sets MarketplaceVisibility.
        /// </summary>
        private Visibility _marketplaceVisibility = Visibility.Collapsed;

        #endregion

        #region Constructors        

        public BrowseChannelsViewModel() : base("Resources/Images/avail_ico.png", Properties.Resources.Label_Marketplace)
        {
            // Channels is get-only, so this is its one assignment, and bindings keep this same
            // collection instance for the object's whole life.
            Channels = new ObservableCollection<ChannelViewModel>();

            // A binding is added only when the header has none on Visibility, so an existing
            // binding on the same Header is left in place rather than replaced.
            if (BindingOperations.GetBinding(Header, FrameworkElement.VisibilityProperty) is null)
            {
                // OneWay with this object as Source, so changes to MarketplaceVisibility flow to
                // the header through the Set notification and never back.
                var visibilityBinding = new Binding("MarketplaceVisibility")
                {
                    Source = this,
                    Mode = BindingMode.OneWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                };

                BindingOperations.SetBinding(Header, FrameworkElement.VisibilityProperty, visibilityBinding);
            }
        }

        #endregion

        #region Public Properties
        
        /// <summary>
        /// Gets the channels.
        /// </summary>
        /// <value>
        /// The channels.
        /// </value>
        public ObservableCollection<ChannelViewModel> Channels { get; }

        public ObservableCollection<ChannelViewModel> MarketplaceChannels { get; }

        public ObservableCollection<ChannelViewModel> SharedChannels { get; }

        public Guid CurrentUser
        {
            get => _currentUser;
            set => this.Set(ref _currentUser, value);
        }

        public string PagingState
        {
            get => _pagingState;
            set => this.Set(ref _pagingState, value);
        }

        public int NumberOfPagesLoaded
        {
            get => _numPagesLoaded;
            set => this.Set(ref _numPagesLoaded, value);
        }

        public int ProgressPercentage
        {
            get => _progressPercentage;
            set => this.Set(ref _progressPercentage, value);
        }

        public string ProgressMessage
        {
            get => _progressMessage;
            set => this.Set(ref _progressMessage, value);
        }
        /// <summary>
        /// Gets the selected channel.
        /// </summary>
        /// <value>
        /// The selected channel.
        /// </value>
        public ChannelViewModel SelectedChannel
        {
            get => _selectedChannel;
            set => this.Set(ref _selectedChannel, value);
        }

        public double IconRatio
        {
            get => _iconRatio;
            set => this.Set(ref _iconRatio, value);
        }

        public Visibility MarketplaceVisibility
        {
            get => _marketplaceVisibility;
            set => this.Set(ref _marketplaceVisibility, value);
        }

        public void AddChannel(ChannelViewModel channel)
        {
            // Appends at the end with no duplicate check, so the same channel can be added twice.
            this.Channels.Add(channel);
        }

        public void ClearChannels()
        {
            // IsBusy is raised around the Clear so bound views can react while the collection
            // resets; Clear raises a single Reset notification rather than one per item.
            IsBusy = true;
            this.Channels.Clear();
            IsBusy = false;
        }

        protected override void Dispose(bool isDisposing)
        {
            base.Dispose(isDisposing);
        }

        public void RemoveChannel(ChannelViewModel channel)
        {
            // Removes only the first item equal to the argument; a channel that is not in the list
            // is ignored.
            this.Channels.Remove(channel);
        }

        #endregion        
    }
}
