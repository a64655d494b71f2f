/*
 * Presents one IChannel over a pair of Channel objects: a local one and an optional instance one.
 * Every IChannel property, the indexer and GetObject forward reads and writes to _currentChannel.
 * Each constructor points that field at the local channel, and nothing here points it anywhere
 * else. The instance channel is therefore reached only through InstanceChannel, Copy and Merge.
 * Copy duplicates both halves into a new composite. Merge folds a composite argument in half by
 * half, and any other channel into the local half alone.
 */
using AVAIL.Infrastructure;
using AVAIL.Infrastructure.Interfaces;
using System;
using System.Collections.Generic;
using System.Security.Claims;
using Hydrogen.Net.Web.Models;
using System.Dynamic;

namespace Hydrogen.Net.Core.Models.Channels
{
    public class CompositeChannel : IChannel
    {
        #region private Field(s)

        /// <summary>
        /// Set only in the constructors; it is null when the IChannel constructor receives
        /// something that is not a Channel.
        /// </summary>
        private readonly Channel _localChannel;
        /// <summary>
        /// Null when the single-channel constructor is used or the supplied instance is not a
        /// Channel; Copy and Merge reach it only through null-conditional calls.
        /// </summary>
        private readonly Channel _instanceChannel;
        /// <summary>
        /// Target of every forwarded member; if it is null, each property, the indexer and
        /// GetObject throw NullReferenceException.
        /// </summary>
        private Channel _currentChannel;

        #endregion

        #region public Properties

        /// <summary>
        /// Exposes the local half directly, without forwarding, so that Copy and Merge can reach
        /// both halves of another composite.
        /// </summary>
        public Channel LocalChannel => _localChannel;

        public Channel InstanceChannel => _instanceChannel;

        #endregion

        #region public Properties

        /// <returns>The claim's value</returns>
        public string this[string claimType]
        {
            // Forwards to the current channel's indexer, which in every construction path is the
            // local channel.
            get { return _currentChannel[claimType]; }
        }

        /// <summary>
        /// Each setter writes to the local channel only. After AuthorizationCode = x,
        /// InstanceChannel.AuthorizationCode keeps its old value; the same holds for every
        /// forwarded property below.
        /// </summary>
        public string AuthorizationCode
        {
            get
            {
                return _currentChannel.AuthorizationCode;
            }
            set
            {
                _currentChannel.AuthorizationCode = value;
            }
        }

        public string AuthorizationUrl
        {
            get
            {
                return _currentChannel.AuthorizationUrl;
            }
            set
            {
                _currentChannel.AuthorizationUrl = value;
            }
        }

        public string AuthorName
        {
            get
            {
                return _currentChannel.AuthorName;
            }
            set
            {
                _currentChannel.AuthorName = value;
            }
        }

        public string AuthEndPoint
        {
            get
            {
                return _currentChannel.AuthEndPoint;
            }
            set
            {
                _currentChannel.AuthEndPoint = value;
            }
        }

        public Guid CreatorUserId
        {
            get
            {
                return _currentChannel.CreatorUserId;
            }
            set
            {
                _currentChannel.CreatorUserId = value;
            }
        }

        public int ContentCount
        {
            get
            {
                return _currentChannel.ContentCount;
            }
            set
            {
                _currentChannel.ContentCount = value;
            }
        }

        public string Description
        {
            get
            {
                return _currentChannel.Description;
            }
            set
            {
                _currentChannel.Description = value;
            }
        }

        public string Name
        {
            get
            {
                return _currentChannel.Name;
            }
            set
            {
                _currentChannel.Name = value;
            }
        }

        public string PreviewImage
        {
            get
            {
                return _currentChannel.PreviewImage;
            }
            set
            {
                _currentChannel.PreviewImage = value;
            }
        }

        public string DownloadLocation
        {
            get
            {
                return _currentChannel.DownloadLocation;
            }
            set
            {
                _currentChannel.DownloadLocation = value;
            }
        }

        public bool IsGlobal
        {
            get
            {
                return _currentChannel.IsGlobal;
            }
            set
            {
                _currentChannel.IsGlobal = value;
            }
        }

        public IParameterTemplate ParameterTemplate
        {
            get
            {
                return _currentChannel.ParameterTemplate;
            }
            set
            {
                _currentChannel.ParameterTemplate = value;
            }
        }

        public Guid SourceChannelId
        {
            get
            {
                return _currentChannel.SourceChannelId;
            }
            set
            {
                _currentChannel.SourceChannelId = value;
            }
        }

        public bool IsSubscribed
        {
            get
            {
                return _currentChannel.IsSubscribed;
            }
            set
            {
                _currentChannel.IsSubscribed = value;
            }
        }

        public string UserName
        {
            get
            {
                return _currentChannel.UserName;
            }
            set
            {
                _currentChannel.UserName = value;
            }
        }

        public string UserEmail
        {
            get
            {
                return _currentChannel.UserEmail;
            }
            set
            {
                _currentChannel.UserEmail = value;
            }
        }

        public double Price
        {
            get
            {
                return _currentChannel.Price;
            }
            set
            {
                _currentChannel.Price = value;
            }
        }

        public bool IsFree
        {
            get
            {
                return _currentChannel.IsFree;
            }
            set
            {
                _currentChannel.IsFree = value;
            }
        }

        public string PurchaseUrl
        {
            get
            {
                return _currentChannel.PurchaseUrl;
            }
            set
            {
                _currentChannel.PurchaseUrl = value;
            }
        }

        public string InfoUrl
        {
            get
            {
                return _currentChannel.InfoUrl;
            }
            set
            {
                _currentChannel.InfoUrl = value;
            }
        }

        public bool IsOffline
        {
            get
            {
                return _currentChannel.IsOffline;
            }
            set
            {
                _currentChannel.IsOffline = value;
            }
        }

        public bool IsShared
        {
            // There is no setter, so the composite cannot change this flag; it reports whatever
            // the local channel returns.
            get
            {
                return _currentChannel.IsShared;
            }
        }

        public Guid SharedWithUserId
        {
            get
            {
                return _currentChannel.SharedWithUserId;
            }
            set
            {
                _currentChannel.SharedWithUserId = value;
            }
        }

        public Guid ConnectorId
        {
            get
            {
                return _currentChannel.ConnectorId;
            }
            set
            {
                _currentChannel.ConnectorId = value;
            }
        }

        public PublishStatusEnum PublishStatus
        {
            get
            {
                return _currentChannel.PublishStatus;
            }
            set
            {
                _currentChannel.PublishStatus = value;
            }
        }

        public string PublishCloudEndpoint
        {
            get
            {
                return _currentChannel.PublishCloudEndpoint;
            }
            set
            {
                _currentChannel.PublishCloudEndpoint = value;
            }
        }

        public string PublishCloudProvider
        {
            get
            {
                return _currentChannel.PublishCloudProvider;
            }
            set
            {
                _currentChannel.PublishCloudProvider = value;
            }
        }

        public string ThumbnailCloudEndpoint
        {
            get
            {
                return _currentChannel.ThumbnailCloudEndpoint;
            }
            set
            {
                _currentChannel.ThumbnailCloudEndpoint = value;
            }
        }

        public string ThumbnailCloudProvider
        {
            get
            {
                return _currentChannel.ThumbnailCloudProvider;
            }
            set
            {
                _currentChannel.ThumbnailCloudProvider = value;
            }
        }

        public Guid CloudChannelId
        {
            get
            {
                return _currentChannel.CloudChannelId;
            }
            set
            {
                _currentChannel.CloudChannelId = value;
            }
        }

        public ChannelTypeEnum Type
        {
            get
            {
                return _currentChannel.Type;
            }
            set
            {
                _currentChannel.Type = value;
            }
        }

        public IEnumerable<Claim> Claims
        {
            get
            {
                return _currentChannel.Claims;
            }
            set
            {
                _currentChannel.Claims = value;
            }
        }

        public IChannelDownloadScheme DownloadScheme
        {
            get
            {
                return _currentChannel.DownloadScheme;
            }
            set
            {
                // The cast uses as, so a scheme object that is not a ChannelDownloadScheme is
                // stored as null instead of throwing.
                _currentChannel.DownloadScheme = value as ChannelDownloadScheme;
            }
        }

        public bool IsClaimsIdentitySet
        {
            // Read-only, like IsShared; the value comes from the local channel.
            get
            {
                return _currentChannel.IsClaimsIdentitySet;
            }
        }

        public IList<Lens> Lenses
        {
            get
            {
                return _currentChannel.Lenses;
            }
            set
            {
                _currentChannel.Lenses = value;
            }
        }

        public AVAIL.Infrastructure.Interfaces.Strategies.IChannelThumbnailProvider ThumbnailProvider
        {
            get
            {
                return _currentChannel.ThumbnailProvider;
            }
            set
            {
                _currentChannel.ThumbnailProvider = value;
            }
        }

        public Guid Id
        {
            get
            {
                return _currentChannel.Id;
            }

            set
            {
                // Setting Id changes only the local channel, so afterwards the two halves can
                // carry different Ids.
                _currentChannel.Id = value;
            }
        }

        public DateTime DateCreated
        {
            get
            {
                return _currentChannel.DateCreated;
            }

            set
            {
                _currentChannel.DateCreated = value;
            }
        }

        public DateTime DateModified
        {
            get
            {
                return _currentChannel.DateModified;
            }

            set
            {
                _currentChannel.DateModified = value;
            }
        }

        public AVAIL.Infrastructure.Models.Channels.ChannelUIState UIState
        {
            get
            {
                return _currentChannel.UIState;
            }
            set
            {
                _currentChannel.UIState = value;
            }
        }

        #endregion

        #region public Method(s)

        /// <summary>
        /// Single-channel form with no instance half: Copy yields a composite whose instance half
        /// is null, and Merge never touches an instance.
        /// </summary>
        public CompositeChannel(Channel channel)
        {
            _localChannel = channel;
            _currentChannel = _localChannel;
        }

        /// <summary>
        /// Both halves are stored as given, and forwarding still targets the local one.
        /// </summary>
        public CompositeChannel(Channel localChannel, Channel channelInstance)
        {
            _localChannel = localChannel;
            _instanceChannel = channelInstance;
            _currentChannel = _localChannel;
        }

        /// <summary>
        /// Arguments are cast with as, so anything that is not a Channel, including a
        /// CompositeChannel, is stored as null. A null local half makes every forwarded member
        /// throw.
        /// </summary>
        public CompositeChannel(IChannel localChannel, IChannel channelInstance)
        {
            _localChannel = localChannel as Channel;
            _instanceChannel = channelInstance as Channel;
            _currentChannel = _localChannel;
        }

        public AVAIL.Infrastructure.Interfaces.IChannel Copy()
        {
            // The local half must be non-null because its Copy is called directly, while a null
            // instance half stays null through the ?. call. The new composite again forwards to
            // its local copy.
            return new CompositeChannel(LocalChannel.Copy(), InstanceChannel?.Copy());
        }

        public T GetObject<T>(string claimType)
        {
            // Typed claim lookup, forwarded to the current channel like the indexer.
            return _currentChannel.GetObject<T>(claimType);
        }

        public void Merge(IChannel channel)
        {
            // A composite argument is merged half by half. Any other argument, including null,
            // goes to the local half's Merge alone, and the instance half is left unchanged.
            CompositeChannel compositeChannel = channel as CompositeChannel;

            if(compositeChannel != null)
            {
                this._localChannel.Merge(compositeChannel.LocalChannel);
                // Skipped when this object has no instance half; if this object has one but the
                // argument does not, Merge receives null here.
                this._instanceChannel?.Merge(compositeChannel.InstanceChannel);
            }
            else
            {
                this._localChannel.Merge(channel);
            }
        }

        #endregion
    }
}
