/*
 * Holds the bindable details of a channel being published or pulled through the cloud wizard:
 * identifiers, marketplace and pricing flags, download location, preview image, name, description,
 * claims, publish status and access. CloudViewModel keeps one instance in PublishInfo, fills its
 * name, description and status from the local channel, and replaces it with a fresh instance on
 * Clear.
 */
using System;
using AVAIL.Infrastructure.Interfaces;

namespace Avail.UI.ViewModels
{
    public class CloudChannelInfoViewModel : ViewModelBase
    {
        /// <summary>
        /// GroupId, SourceId and ChannelId write their fields directly instead of going through Set
        /// as every other property here does.
        /// </summary>
        public Guid GroupId
        {
            get => _groupId;
            set => _groupId = value;
        }

        public Guid SourceId
        {
            get => _sourceId;
            set => _sourceId = value;
        }

        public Guid ChannelId
        {
            get => _channelId;
            set => _channelId = value;
        }

        public bool IsMarketplace
        {
            get => _isMarketplace;
            set => Set(ref _isMarketplace, value);
        }

        public bool IsFree
        {
            get => _isFree;
            set => Set(ref _isFree, value);
        }

        public double Price
        {
            get => _price;
            set => Set(ref _price, value);
        }

        public string DefaultDownloadLocation
        {
            get => _defaultDownloadLocation;
            set => Set(ref _defaultDownloadLocation, value);
        }

        public string PreviewImageUrl
        {
            get => _previewImageUrl;
            set => Set(ref _previewImageUrl, value);
        }

        public string ChannelName
        {
            get => _name;
            set => Set(ref _name, value);
        }

        public string ChannelDescription
        {
            get => _description;
            set => Set(ref _description, value);
        }

        public IChannelClaims Claims
        {
            get => _claims;
            set => Set(ref _claims, value);
        }

        public PublishStatus Status
        {
            get => _status;
            set => Set(ref _status, value);
        }

        public PublishAccess Access
        {
            get => _access;
            set => Set(ref _access, value);
        }

        private IChannelClaims _claims;
        private Guid _groupId;
        private bool _isMarketplace;
        private double _price;
        private string _defaultDownloadLocation;
        private string _previewImageUrl;
        private string _name;
        private string _description;
        private bool _isFree;
        private Guid _sourceId;
        private Guid _channelId;
        /// <summary>
        /// A new instance reports Published until told otherwise; CloudViewModel.SetLocalChannel
        /// sets Unpublished.
        /// </summary>
        private PublishStatus _status = PublishStatus.Published;
        private PublishAccess _access;

        public CloudChannelInfoViewModel() {}

        /// <summary>
        /// Copies only the channel's name, description and preview image plus the given access and
        /// status; identifiers, pricing, claims and download location keep their defaults. The
        /// channel must be non-null, since its members are read at once.
        /// </summary>
        public CloudChannelInfoViewModel(IChannel channel, PublishAccess access, PublishStatus status) : this()
        {
            ChannelName = channel.Name;
            ChannelDescription = channel.Description;
            PreviewImageUrl = channel.PreviewImage;
            Access = access;
            Status = status;
        }
    }
}
