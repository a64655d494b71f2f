/*
 * Defines a channel domain model keyed by a Guid that can be built as a copy of another IChannel
 * and that answers typed lookups from an attached set of claims. GetObject runs the lookup:
 * TryGetClaim finds the claim by type under a read lock, and ConvertClaimValue turns its string
 * value into the requested type. When no claim matches, the caller gets a default value instead of
 * an exception. Channels compare by Id alone through the nested comparer.
 */
using AVAIL.Analytics.Windows.Helpers.Serialization;
using AVAIL.Infrastructure;
using AVAIL.Infrastructure.Interfaces;
using AVAIL.Infrastructure.Responses;
using AVAIL.UI.Core.Helper;
using Common.Logging;
using Hydrogen.Net.Core.Responses;
using Hydrogen.Net.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Windows;

namespace Hydrogen.Net.Core.Models
{
    public class Channel : DomainModel<Guid>, IChannel
    {
        /// <summary>
        /// Treats two channels as equal when their Ids match, regardless of any other field, so it
        /// suits de-duplicating lists of the same channel loaded from different sources.
        /// </summary>
        public class ChannelSimpleComparer : IEqualityComparer<IChannel>
        {
            public bool Equals(IChannel x, IChannel y)
            {
                // A null on either side gives false, so two nulls are not equal here.
                if (x == null || y == null)
                {
                    return false;
                }

                return x.Id.Equals(y.Id);
            }

            public int GetHashCode(IChannel obj)
            {
                return obj.Id.GetHashCode();
            }
        }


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
        private string mPurchaseUrl;
        private string mInfoUrl;
        private int mContentCount;
        private string mUserName;
        private string mUserEmail;
        private Guid mSharedWithUserId;
        private Guid mConnectorId;
        private string mPublishCloudEndpoint;
        private string mPublishCloudProvider;
        private string mThumbnailCloudEndpoint;
        private string mThumbnailCloudProvider;
        private ChannelTypeEnum mType;

        public override Guid Id { get => base.Id; set => base.Id = value; }
        public virtual string AuthorizationCode { get => mAuthorizationCode; set => mAuthorizationCode = value; }
        public virtual string AuthorizationUrl { get => mAuthorizationUrl; set => mAuthorizationUrl = value; }
        public virtual string AuthorName { get => mAuthorName; set => mAuthorName = value; }
        public virtual string AuthEndPoint { get => mAuthEndPoint; set => mAuthEndPoint = value; }
        public virtual string PublishCloudEndpoint { get => mPublishCloudEndpoint; set => mPublishCloudEndpoint = value; }
        public virtual string PublishCloudProvider { get => mPublishCloudProvider; set => mPublishCloudProvider = value; }
        public virtual string ThumbnailCloudEndpoint { get => mThumbnailCloudEndpoint; set => mThumbnailCloudEndpoint = value; }
        public virtual string ThumbnailCloudProvider { get => mThumbnailCloudProvider; set => mThumbnailCloudProvider = value; }
        public virtual ChannelTypeEnum Type { get => mType; set => mType = value; }
        public virtual int ContentCount { get => mContentCount; set => mContentCount = value; }
        public virtual Guid CreatorUserId { get => mCreatorUserId; set => mCreatorUserId = value; }
        public virtual string Description { get => mDescription; set => mDescription = value; }
        public virtual string Name_Lowered { get => mNameLowered; set => mNameLowered = value; }
        public virtual string PreviewImage { get => mPreviewImage; set => mPreviewImage = value; }
        public virtual string DownloadLocation
        {
            get => mDownloadLocation;
            set
            {
                // Blank input such as "" or "   " is stored as null, so readers only need a null
                // check to detect a missing location.
                if (string.IsNullOrWhiteSpace(value))
                {
                    mDownloadLocation = null;
                    return;
                }
                mDownloadLocation = value;
            }
        }
        public virtual bool IsGlobal { get => mIsGlobal; set => mIsGlobal = value; }
        public virtual Guid SourceChannelId { get => mSourceChannelId; set => mSourceChannelId = value; }
        public virtual bool IsSubscribed { get => mIsSubscribed; set => mIsSubscribed = value; }
        public virtual bool IsFree { get => mIsFree; set => mIsFree = value; }
        public virtual double Price { get => mPrice; set => mPrice = value; }
        public virtual string PurchaseUrl { get => mPurchaseUrl; set => mPurchaseUrl = value; }
        public virtual string InfoUrl { get => mInfoUrl; set => mInfoUrl = value; }
        public virtual string UserName { get => mUserName; set => mUserName = value; }
        public virtual string UserEmail { get => mUserEmail; set => mUserEmail = value; }
        /// <summary>
        /// Returns the value of the first claim whose type matches exactly. It gives an empty
        /// string, never null, when Claims is null or nothing matches.
        /// </summary>
        public virtual string this[string claimType] => Claims?.Where(x => x.Type == claimType).FirstOrDefault()?.Value ?? string.Empty;
        public virtual Guid SharedWithUserId { get => mSharedWithUserId; set => mSharedWithUserId = value; }
        public virtual Guid ConnectorId { get => mConnectorId; set => mConnectorId = value; }
        public virtual Guid CloudChannelId { get => mCloudChannelId; set => mCloudChannelId = value; }

        public virtual bool IsOffline { get; set; }
        public virtual bool IsShared { get; set; }
        public virtual IEnumerable<Claim> Claims { get; set; }
        public virtual string Name
        {
            get => mName;
            // Setting the name also refreshes Name_Lowered, e.g. "My Channel" gives "my channel"
            // and null gives null. Assigning Name_Lowered directly is kept only until Name is set
            // again.
            set
            {
                mName = value;
                mNameLowered = value?.ToLowerInvariant();
            }
        }
        /// <summary>
        /// Derived from Claims, so it is left out of JSON output.
        /// </summary>
        [JsonIgnore]
        public virtual bool IsClaimsIdentitySet => Claims != null;
        public virtual IParameterTemplate ParameterTemplate { get; set; }
        
        #region Constructors 
        public Channel() : this(null)
        {
        }

        /// <summary>
        /// Held in read mode while TryGetClaim enumerates Claims.
        /// </summary>
        private System.Threading.ReaderWriterLockSlim _claimsIdentityLock = new System.Threading.ReaderWriterLockSlim();

        /// <summary>
        /// The base cast requires chan to be null or a DomainModel&lt;Guid&gt;; any other IChannel
        /// implementation throws InvalidCastException before any field is copied.
        /// </summary>
        public Channel(IChannel chan)
            : base((DomainModel<Guid>)chan)
        {
            Init();

            if (chan != null)
            {
                // Only these fields are copied; Price, Type, the URLs and the cloud endpoints keep
                // their defaults. Name and DownloadLocation go through their setters, so the
                // lowered name is recomputed and blank locations become null.
                ContentCount = chan.ContentCount;
                Name = chan.Name;
                Description = chan.Description;
                CreatorUserId = chan.CreatorUserId;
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
        }
        #endregion

        public virtual T GetObject<T>(string claimType)
        {
            if (TryGetClaim(
                claimType,
                out var claim))
            {
                return (T)ConvertClaimValue<T>(
                    claim,
                    typeof(T));
            }

            // Second attempt treats claimType as a format pattern with the channel Id as argument
            // {0}. For example, "Show_{0}" becomes "Show_" followed by this channel's Id. A type
            // with no placeholder formats to itself, so this lookup repeats the first one.
            string formattedClaimName = string.Format(
                claimType,
                Id);

            if (TryGetClaim(
                formattedClaimName,
                out claim))
            {
                return (T)ConvertClaimValue<T>(
                    claim,
                    typeof(T));
            }

            // A missing Visibility claim yields Collapsed rather than default(Visibility), so
            // unmatched items stay hidden.
            if (typeof(T) == typeof(Visibility))
            {
                return (T)(object)Visibility.Collapsed;
            }
            return default;
        }

        #region private methods

        private void Init() { }

        private bool TryGetClaim(
            string type,
            out Claim claim)
        {
            // The finally block releases the read lock even when enumerating Claims throws.
            _claimsIdentityLock.EnterReadLock();

            try
            {
                // With no claims attached the lookup reports false instead of throwing.
                if (IsClaimsIdentitySet)
                {
                    claim = this.Claims
                        .FirstOrDefault(x => x.Type == type);
                }
                else
                {
                    claim = default;
                }

                return claim != null;
            }
            finally
            {
                _claimsIdentityLock.ExitReadLock();
            }
        }

        private T ConvertClaimValue<T>(
            Claim claim,
            Type type)
        {
            // Guid and Guid? both go through Guid.Parse; a boxed Guid can be unboxed to either
            // type. A malformed value throws FormatException.
            if (type == typeof(System.Guid) ||
                type == typeof(System.Guid?))
            {
                return (T)(object)Guid.Parse(claim.Value);
            }

            if (type == typeof(System.Windows.Visibility))
            {
                // Accepts "true" or "false" in any letter case and maps them to Visible and
                // Collapsed. Any other text falls through to the general conversion below.
                if (bool.TryParse(claim.Value, out bool value))
                {
                    return (T)(object)(value
                        ? Visibility.Visible
                        : Visibility.Collapsed);
                }
            }
            
            // General case through IConvertible: for example "42" with type int gives 42, and
            // "True" with type bool gives true.
            return (T)Convert.ChangeType(
                claim.Value,
                type);
        }

        #endregion
    }
}
