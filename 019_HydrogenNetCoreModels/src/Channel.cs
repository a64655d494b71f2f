/*
 * Holds a channel's descriptive, publishing, pricing and sharing data as a synced domain model,
 * and reads typed values out of the channel's claims. A channel is built empty, built from another
 * IChannel by the copying constructor, duplicated with Copy or overwritten with Merge. All three
 * pass values through the property setters, so assigning Name also refreshes Name_Lowered and a
 * blank download location becomes null. GetObject looks a claim up first by its literal type, then
 * by that type formatted with the channel Id, and converts the value with ConvertClaimValue. Claim
 * lookups run under a read lock.
 */
using System;
using Avail.Sync.Configuration.Attributes;
using AVAIL.Infrastructure;
using AVAIL.Infrastructure.Interfaces;
using Hydrogen.Net.Web.Models;

using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Threading;
using System.Windows;
using AVAIL.Infrastructure.Interfaces.Strategies;
using AVAIL.Infrastructure.Models.Channels;
using Newtonsoft.Json;

namespace Hydrogen.Net.Core.Models
{
    [SyncObject("Channel", "Id")]
    public class Channel : DomainModel<Guid>, IChannel
    {
        private string mAuthorizationCode;
        private string mAuthorizationUrl;
        private string mAuthorName;
        private string mAuthEndPoint;

        private Guid mCreatorUserId;
        private string mDescription;
        private string mName;
        private string mNameLowered;
        private string mPreviewImage;

        private string mDownloadLocation;
        private bool mIsGlobal;
        private Guid mSourceChannelId;
        private Guid mCloudChannelId;

        private bool mIsSubscribed;
        private double mPrice;
        private bool mIsFree;
        /// <summary>
        /// Held in read mode by TryGetClaim while Claims is enumerated, so several readers can look
        /// up claims at the same time.
        /// </summary>
        private readonly ReaderWriterLockSlim _claimsIdentityLock = new ReaderWriterLockSlim();

        private string mPurchaseUrl;
        private string mInfoUrl;
        private int mContentCount = 0;

        private string mUserName;
        private string mUserEmail = null;

        private Guid mSharedWithUserId;
        private Guid mConnectorId;

        private PublishStatusEnum mPublishStatus;
        private string mPublishCloudEndpoint;
        private string mPublishCloudProvider;
        private string mThumbnailCloudEndpoint;
        private string mThumbnailCloudProvider;
        private ChannelTypeEnum mType;
        private ChannelDownloadScheme mDownloadScheme;

        [SyncIgnore]
        public override Guid Id
        {
            get { return base.Id; }
            set { base.Id = value; }
        }

        public virtual string AuthorizationCode
        {
            get { return mAuthorizationCode; }
            set { mAuthorizationCode = value; }
        }

        public virtual string AuthorizationUrl
        {
            get { return mAuthorizationUrl; }
            set { mAuthorizationUrl = value; }
        }

        public virtual string AuthorName
        {
            get { return mAuthorName; }
            set { mAuthorName = value; }
        }

        public virtual string AuthEndPoint
        {
            get { return mAuthEndPoint; }
            set { mAuthEndPoint = value; }
        }

        public virtual PublishStatusEnum PublishStatus
        {
            get { return mPublishStatus; }
            set { mPublishStatus = value; }
        }

        public virtual string PublishCloudEndpoint
        {
            get { return mPublishCloudEndpoint; }
            set { mPublishCloudEndpoint = value; }
        }

        public virtual string PublishCloudProvider
        {
            get { return mPublishCloudProvider; }
            set { mPublishCloudProvider = value; }
        }

        public virtual string ThumbnailCloudEndpoint
        {
            get { return mThumbnailCloudEndpoint; }
            set { mThumbnailCloudEndpoint = value; }
        }

        public virtual string ThumbnailCloudProvider
        {
            get { return mThumbnailCloudProvider; }
            set { mThumbnailCloudProvider = value; }
        }

        public virtual ChannelTypeEnum Type
        {
            get { return mType; }
            set { mType = value; }
        }

        public virtual int ContentCount
        {
            get { return mContentCount; }
            set { mContentCount = value; }
        }

        public virtual Guid CreatorUserId
        {
            get { return mCreatorUserId; }
            set { mCreatorUserId = value; }
        } 
            
        public virtual string Description
        {
            get { return mDescription; }
            set { mDescription = value; }
        }

        /// <summary>
        /// Normally kept in step by the Name setter; setting it directly makes it independent of
        /// Name until Name is assigned again.
        /// </summary>
        public virtual string Name_Lowered
        {
            get { return mNameLowered; }
            set { mNameLowered = value; }
        }

        public virtual string PreviewImage
        {
            get { return mPreviewImage; }
            set { mPreviewImage = value; }
        }

        public virtual string DownloadLocation
        {
            get { return mDownloadLocation; }
            // Empty or whitespace input is stored as null, so both "" and "   " read back as null
            // and callers need only a null check; any other value is kept exactly as given,
            // surrounding spaces included.
            set
            {
                if (string.IsNullOrWhiteSpace(value))
                {
                    mDownloadLocation = null;
                }
                else
                {
                    mDownloadLocation = value;
                }
                
            }
        }

        public virtual bool IsGlobal
        {
            get { return mIsGlobal; }
            set { mIsGlobal = value; }
        }

        public virtual Guid SourceChannelId
        {
            get { return mSourceChannelId; }
            set { mSourceChannelId = value; }
        }

        public virtual bool IsSubscribed
        {
            get { return mIsSubscribed; }
            set { mIsSubscribed = value; }
        }

        public virtual bool IsFree
        {
            get { return mIsFree; }
            set { mIsFree = value; }
        }

        public virtual double Price
        {
            get { return mPrice; }
            set { mPrice = value; }
        }

        public virtual string PurchaseUrl
        {
            get { return mPurchaseUrl; }
            set { mPurchaseUrl = value; }
        }

        public virtual string InfoUrl
        {
            get { return mInfoUrl; }
            set { mInfoUrl = value; }
        }

        public virtual string UserName
        {
            get { return mUserName; }
            set { mUserName = value; }
        }

        public virtual string UserEmail
        {
            get { return mUserEmail; }
            set { mUserEmail = value; }
        }

        /// <summary>
        /// Returns the value of the first claim of the given type, or an empty string when there is
        /// no such claim or no Claims at all.
        /// </summary>
        public virtual string this[string claimType] => Claims?.Where(x => x.Type == claimType).FirstOrDefault()?.Value ?? string.Empty;

        /// <summary>
        /// Compares channels only by Id, so two channels with different names but the same Id count
        /// as one in a HashSet or in Distinct. Either argument being null gives false, even when
        /// both are null.
        /// </summary>
        public class ChannelSimpleComparer : IEqualityComparer<IChannel>
        {
            public bool Equals(IChannel x, IChannel y)
            {
                if (x == null || y == null)
                    return false;
                return x.Id.Equals(y.Id);
            }

            public int GetHashCode(IChannel obj)
            {
                // Hashes only the Id so that channels equal under Equals get equal hash codes; obj
                // must not be null.
                return obj.Id.GetHashCode();
            }
        }

        public virtual Guid SharedWithUserId
        {
            get { return mSharedWithUserId; }
            set { mSharedWithUserId = value; }
        }
        public virtual Guid ConnectorId
        {
            get { return mConnectorId; }
            set { mConnectorId = value; }
        }
        public virtual Guid CloudChannelId
        {
            get { return mCloudChannelId; }
            set { mCloudChannelId = value; }
        }

        /// <summary>
        /// The setter casts, so assigning an IChannelDownloadScheme that is not a
        /// ChannelDownloadScheme throws InvalidCastException, while null passes through unchanged.
        /// </summary>
        IChannelDownloadScheme IChannel.DownloadScheme
        {
            get { return DownloadScheme; }
            set { DownloadScheme = (ChannelDownloadScheme)value; }
        }
        [JsonIgnore]
        public virtual ChannelDownloadScheme DownloadScheme
        {
            get { return mDownloadScheme; }
            set { mDownloadScheme = value; }
        }

        public virtual bool IsOffline { get; set; }

        public virtual bool IsShared { get; set; }


        /// <summary>
        /// Source for the indexer and for GetObject; null means no claims are set, which is what
        /// IsClaimsIdentitySet reports.
        /// </summary>
        [SyncIgnore]
        public virtual IEnumerable<Claim> Claims { get; set; }

        public virtual string Name
        {
            get { return mName; }
            // Keeps Name_Lowered in step using the invariant culture, e.g. "News Feed" gives "news
            // feed"; a null name sets it to null as well.
            set { mName = value;
                mNameLowered = value?.ToLowerInvariant();
            }
        }

        [SyncObjectProperty(typeof(Avail.Sync.Serializers.JsonSerializer<ParameterTemplate>))]
        public virtual IParameterTemplate ParameterTemplate { get; set; }


        [SyncIgnore]
        public virtual ISearchStrategy SearchStrategy { get; set; }

        [SyncIgnore]
        [JsonIgnore]
        public virtual bool IsClaimsIdentitySet => this.Claims != null;

        [SyncIgnore]
        public virtual IList<Lens> Lenses { get; set; }

        [SyncIgnore]
        [JsonIgnore]
        public IChannelThumbnailProvider ThumbnailProvider { get; set; }

        [SyncIgnore]
        public ChannelUIState UIState { get; set; }

        /// <summary>
        /// Delegates with null, so on the Channel side only Init runs: the channel gets a fresh
        /// ParameterTemplate and every other property keeps its default.
        /// </summary>
        public Channel() : this(null)
        {
        }

        public Channel(IChannel chan) : base(chan)
        {
            // Init runs before the null check so that a new Channel has a ParameterTemplate even
            // when there is no source to copy from.
            Init();
            if (chan == null)
                return;
            // Copies through the setters, so Name_Lowered is rebuilt and a blank DownloadLocation
            // becomes null. ParameterTemplate is assigned as is, whereas Copy and Merge call its
            // Copy. Claims and the pricing, publishing and sharing properties are not taken from
            // chan and keep their defaults.
            ContentCount = chan.ContentCount;
            Name = chan.Name;
            Description = chan.Description;
            CreatorUserId = chan.CreatorUserId;
            ParameterTemplate = chan.ParameterTemplate;
            DateCreated = chan.DateCreated;
            DateModified = chan.DateModified;
            IsGlobal = chan.IsGlobal;
            PreviewImage = chan.PreviewImage;
            UserEmail = chan.UserEmail;
            AuthEndPoint = chan.AuthEndPoint;
            AuthorName = chan.AuthorName;
            DownloadLocation = chan.DownloadLocation;
            CloudChannelId = chan.CloudChannelId;
            SourceChannelId = chan.SourceChannelId;
        }



        /// <summary>
        /// Starts from the parameterless constructor and sets the same properties as the copying
        /// constructor, plus Claims. The template is duplicated through its own Copy, so edits to
        /// the copy's template do not reach this channel. Claims is assigned by reference, so both
        /// channels hold the same claim sequence.
        /// </summary>
        public IChannel Copy()
        {
            var result = new Channel();
            result.ContentCount = ContentCount;
            result.Name = Name;
            result.Description = Description;
            result.CreatorUserId = CreatorUserId;
            result.ParameterTemplate = this.ParameterTemplate.Copy();
            result.DateCreated = DateCreated;
            result.DateModified = DateModified;
            result.IsGlobal = IsGlobal;
            result.PreviewImage = PreviewImage;
            result.UserEmail = UserEmail;
            result.AuthEndPoint = AuthEndPoint;
            result.AuthorName = AuthorName;
            result.DownloadLocation = DownloadLocation;
            result.CloudChannelId = CloudChannelId;
            result.SourceChannelId = SourceChannelId;
            result.Claims = Claims;

            return result;
        }

        /// <summary>
        /// Tries claimType literally first, then as a format string with the Id as argument {0}.
        /// For example, "visible.{0}" makes the second lookup search for "visible." followed by
        /// this channel's Id. A match is converted by ConvertClaimValue.
        /// </summary>
        public virtual T GetObject<T>(string claimType)
        {
            Claim claim;
            if (TryGetClaim(claimType, out claim))
                return ConvertClaimValue<T>(claim, typeof(T));
            // claimType must be a valid composite format string; stray braces make string.Format
            // throw FormatException.
            string claimTypeBasedOnId = string.Format(claimType, Id);
            if (TryGetClaim(claimTypeBasedOnId, out claim))
                return ConvertClaimValue<T>(claim, typeof(T));
            // default(Visibility) would be Visible, so an explicit Collapsed keeps an element
            // hidden when neither claim exists. Any other type gets default(T), such as null, 0 or
            // Guid.Empty.
            if (typeof(T) == typeof(Visibility))
                return (T)(object)Visibility.Collapsed;
            return default(T);
        }

        /// <summary>
        /// Overwrites this channel's properties from channel, and a null argument leaves it
        /// unchanged. ParameterTemplate is duplicated and Claims is shared by reference. Id and the
        /// pricing, publishing and sharing properties keep their current values.
        /// </summary>
        public void Merge(IChannel channel)
        {
            if (channel == null)
                return;
            ContentCount = channel.ContentCount;
            Name = channel.Name;
            Description = channel.Description;
            CreatorUserId = channel.CreatorUserId;
            ParameterTemplate = channel.ParameterTemplate.Copy();
            DateCreated = channel.DateCreated;
            DateModified = channel.DateModified;
            IsGlobal = channel.IsGlobal;
            PreviewImage = channel.PreviewImage;
            UserEmail = channel.UserEmail;
            AuthEndPoint = channel.AuthEndPoint;
            AuthorName = channel.AuthorName;
            DownloadLocation = channel.DownloadLocation;
            CloudChannelId = channel.CloudChannelId;
            SourceChannelId = channel.SourceChannelId;
            Claims = channel.Claims;
        }

        private void Init()
        {
            ParameterTemplate = new ParameterTemplate();
        }

        /// <summary>
        /// Returns the first claim whose Type is exactly equal (ordinal, case-sensitive) to type.
        /// When Claims is null, claim is set to null and the result is false. The finally block
        /// releases the read lock even if enumerating Claims throws, so the lock is not left held.
        /// </summary>
        private bool TryGetClaim(string type, out Claim claim)
        {
            _claimsIdentityLock.EnterReadLock();
            try
            {
                if (IsClaimsIdentitySet)
                    claim = this.Claims.Where(x => x.Type == type).FirstOrDefault();
                else
                    claim = null;
                return claim != null;
            }
            finally
            {
                _claimsIdentityLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Guid and Guid? both go through Guid.Parse, which throws FormatException on malformed
        /// text. For Visibility, "true" or "false" in any letter case maps to Visible or Collapsed,
        /// and other text falls through. Every remaining case uses Convert.ChangeType, e.g. "42"
        /// requested as int gives 42.
        /// </summary>
        private T ConvertClaimValue<T>(Claim claim, Type type)
        {
            if (type == typeof(Guid) || type == typeof(Guid?))
                return (T)(object)Guid.Parse(claim.Value);
            bool result;
            if (type == typeof(Visibility) && bool.TryParse(claim.Value, out result))
                return (T)(object)(result ? Visibility.Visible : Visibility.Collapsed);

            return (T)Convert.ChangeType(claim.Value, type);
        }
    }
}
