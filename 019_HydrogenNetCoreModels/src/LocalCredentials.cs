using AVAIL.Infrastructure.Interfaces;
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Security.Claims;
using System.Security.Principal;
using System.Threading;

namespace Hydrogen.Net.Core.Models
{
    /// <summary>
    /// Wraps a ClaimsIdentity and copies its claims into typed properties once, at construction;
    /// later changes to the identity are not reflected in those properties.
    /// </summary>
    public sealed class LocalCredentials : ILocalCredentials, IIdentity
    {
        #region Declarations

        /// <summary>
        /// Filled only by Initialize from "groupsid" claims; a claim value that is not a Guid makes
        /// construction throw.
        /// </summary>
        List<Guid> _groupIds = new List<Guid>();
        /// <summary>
        /// Guards reads of ClaimsIdentity.Claims in TryGetClaim; the indexer and Initialize's group
        /// loop read the claims without it.
        /// </summary>
        readonly ReaderWriterLockSlim _claimsIdentityLock = new ReaderWriterLockSlim();

        #endregion

        #region Constructors

        /// <summary>
        /// Instantiates a new instance of the <see cref="LocalCredentials" /> class.
        /// </summary>
        public LocalCredentials() : this(new ClaimsIdentity())
        {

        }

        /// <summary>
        /// Instantiates a new instance of the <see cref="LocalCredentials" /> class.
        /// </summary>
        /// <param name="claimsIdentity">The <see cref="ClaimsIdentity" /> to wrap.</param>
        public LocalCredentials(ClaimsIdentity claimsIdentity)
        {
            // Must be assigned before Initialize, which reads every claim through this property.
            ClaimsIdentity = claimsIdentity;
            Initialize();
        }

        #endregion

        #region Properties

        public Guid Id { get; set; }

        public string AccessToken { get; set; }

        /// <summary>
        /// Gets/sets the <see cref="Guid" /> of the plan identifier (subscription).
        /// </summary>
        public Guid? AccountId { get; set; }

        /// <summary>
        /// Gets/sets the analytics tracking id.
        /// </summary>
        public string AnalyticsTrackingId { get; set; }

        /// <summary>
        /// Gets/sets the unique identifier of the user.
        /// </summary>
        public Guid AvailUserId { get; set; }

        /// <summary>
        /// Gets the <see cref="ClaimsIdentity" /> for this instance.
        /// </summary>
        public ClaimsIdentity ClaimsIdentity { get; }

        /// <summary>
        /// Gets the display name of the user (First Last)
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// Gets/sets the email address for the current user.
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        /// Gets/sets the first name of the current user.
        /// </summary>
        public string FirstName { get; set; }

        /// <summary>
        /// Gets a list of group ids that are included in the user's claims.
        /// </summary>
        public IEnumerable<Guid> GroupIds => _groupIds;

        /// <summary>
        /// Gets/sets the application instance id.
        /// </summary>
        public Guid InstanceId { get; set; }

        /// <summary>
        /// Gets a <see cref="bool" /> value indicating whether this instance is authenticated.
        /// </summary>
        public bool IsAuthenticated => !IsAnonymous && !string.IsNullOrEmpty(AccessToken) && !string.IsNullOrEmpty(RefreshToken);

        /// <summary>
        /// Gets a <see cref="bool" /> value indicating whether the user's credentials
        /// are persisted (i.e. remember me).
        /// </summary>
        public bool IsPersistingLogin => !IsAnonymous && RefreshToken != null;

        /// <summary>
        /// Gets a <see cref="bool" /> value indicating whether this software is currently licensed or not.
        /// </summary>
        /// <remarks>Used in conjunction with the <see cref="IsAuthenticated" /> value to determine if the user is logged in, but not licensed
        /// (you have no active plans/subscriptions).</remarks>
        public bool IsLicensed { get; set; }

        /// <summary>
        /// Get/sets the last name of the current user.
        /// </summary>
        public string LastName { get; set; }

        /// <summary>
        /// Gets/sets the <see cref="Guid" /> of the namespace for the current user.
        /// </summary>
        public Guid NamespaceId { get; set; }

        /// <summary>
        /// Gets/sets the refresh token to obtain new access tokens.
        /// </summary>
        public string RefreshToken { get; set; }

        /// <summary>
        /// Gets/sets the folder the CAD plug-in writes and reads thumbnails in.
        /// </summary>
        public string ThumbnailLocation { get; set; }

        /// <summary>
        /// Gets/sets whether the CAD plug-in may show its project mode.
        /// </summary>
        public bool CanSeeProjectMode { get; set; }

        /// <summary>
        /// Gets/sets whether the CAD plug-in may offer its thumbnail generator.
        /// </summary>
        public bool CanSeeThumbnailGenerator { get; set; }

        /// <summary>
        /// Gets a <see cref="bool" /> value indicating whether this instance is anonymous.
        /// </summary>
        public bool IsAnonymous { get; set; } = true;

        /// <summary>
        /// Gets the name of the current user.
        /// </summary>
        /// <value>The name.</value>
        /// <returns>
        /// The name of the user on whose behalf the code is running.
        /// </returns>
        public string Name => AvailUserId.ToString();

        /// <summary>
        /// Gets the authentication type.
        /// </summary>
        /// <value>The type of the authentication.</value>
        /// <returns>
        /// The type of authentication used to identify the user.
        /// </returns>
        public string AuthenticationType => ClaimsIdentity.AuthenticationType;

        /// <summary>
        /// Set only when IsAuthenticated holds at construction; otherwise it stays
        /// DateTime.MinValue.
        /// </summary>
        public DateTime Expiry { get; set; }

        /// <summary>
        /// Gets the value for the claim with the specified type.
        /// </summary>
        /// <param name="claimType">The claim type.</param>
        /// <returns>The value (as a <see cref="string" />) for the first claim found.</returns>
        public string this[string claimType] => ClaimsIdentity.Claims.Where(x => x.Type == claimType)?.FirstOrDefault()?.Value ?? string.Empty;

        #endregion

        #region Methods

        /// <summary>
        /// Attempts to get an object value from the underlying <see cref="ClaimsIdentity" />.
        /// </summary>
        /// <typeparam name="T">The type of object to return.</typeparam>
        /// <param name="claimType">The type of claim to find.</param>
        /// <returns>The value of the claim converted to <see cref="T" />.</returns>
        /// <remarks>
        /// If a claim is not found, this value will be set to default(<see cref="T" />).
        /// </remarks>
        public bool TryGetObject<T>(string claimType, out T claimValue)
        {
            // Returns false and default(T) when the claim is absent; a present claim whose value
            // cannot be converted throws rather than returning false.
            bool success = false;
            Claim claim;

            if (TryGetClaim(claimType, out claim))
            {
                claimValue = ConvertClaimValue<T>(claim, typeof(T));
                success = true;
            }
            else
            {
                claimValue = default(T);
            }

            return success;
        }

        /// <summary>
        /// Attempts to get an object value from the underlying <see cref="ClaimsIdentity" />.
        /// </summary>
        /// <typeparam name="T">The type of object to return.</typeparam>
        /// <param name="claimType">The type of claim to find.</param>
        /// <returns>The value of the claim converted to <see cref="T" />.</returns>
        /// <remarks>
        /// If a claim is not found, this value will be set to default(<see cref="T" />).
        /// </remarks>
        public T GetObject<T>(string claimType)
        {
            // Same lookup as TryGetObject, so a missing claim yields default(T): null for strings,
            // Guid.Empty for Guid, false for bool.
            Claim claim;
            if (TryGetClaim(claimType, out claim))
            {
                return ConvertClaimValue<T>(claim, typeof(T));
            }

            return default(T);
        }

        /// <summary>
        /// Clears only identity and refresh state; AccessToken, names and GroupIds keep their
        /// values, so IsAuthenticated turns false through IsAnonymous and the empty RefreshToken.
        /// </summary>
        public void Reset()
        {
            InstanceId = new Guid();
            AvailUserId = new Guid();

            Email = string.Empty;
            RefreshToken = string.Empty;
            IsAnonymous = true;
        }

        /// <summary>
        /// Claim names are matched exactly, including the two full-URI name claims and the groupsid
        /// claim type.
        /// </summary>
        private void Initialize()
        {
            AccessToken = GetObject<string>("AccessToken"); 
            AvailUserId = GetObject<Guid>("AvailId");
            // A present PlanId claim is parsed as a Guid; an absent one leaves AccountId null
            // instead of Guid.Empty.
            AccountId = GetObject<Guid?>("PlanId");
            Email = GetObject<string>("Email");
            InstanceId = GetObject<Guid>("InstanceId");
            // With no IsAnonymous claim this overwrites the property initializer's true with
            // false.
            IsAnonymous = GetObject<bool>("IsAnonymous");
            IsLicensed = GetObject<bool>("IsLicensed");
            NamespaceId = GetObject<Guid>("NamespaceId");
            RefreshToken = GetObject<string>("AuthorityRefreshToken");
            AnalyticsTrackingId = GetObject<string>("AnalyticsTrackingId");
            ThumbnailLocation = GetObject<string>("ThumbnailLocation");
            CanSeeProjectMode = GetObject<bool>("Plugin.SeeProjectMode");
            CanSeeThumbnailGenerator = GetObject<bool>("Plugin.SeeThumbnailGenerator");
            FirstName = GetObject<string>("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/givenname");
            LastName = GetObject<string>("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/surname");
            // With both names missing this yields a single space, not an empty string.
            DisplayName = $"{FirstName} {LastName}";

            // IsAuthenticated depends on the tokens and IsAnonymous read above, so this block must
            // stay after them.
            if (IsAuthenticated)
            {
                var accessTokenValue = string.Empty;
                // Prefers the AuthorityAccessToken claim for the expiry; it falls back to
                // AccessToken, and an unreadable token makes ReadJwtToken throw during
                // construction.
                if (TryGetObject("AuthorityAccessToken", out accessTokenValue) && !string.IsNullOrEmpty(accessTokenValue))
                {
                    Expiry = new JwtSecurityTokenHandler().ReadJwtToken(accessTokenValue).ValidTo.ToUniversalTime();
                }
                else
                {
                    Expiry = new JwtSecurityTokenHandler().ReadJwtToken(AccessToken).ValidTo.ToUniversalTime();
                }
            }

            foreach (var claim in ClaimsIdentity.Claims.Where(x => x.Type == "http://schemas.microsoft.com/ws/2008/06/identity/claims/groupsid"))
            {
                _groupIds.Add(Guid.Parse(claim.Value));
            }
        }

        /// <summary>
        /// Returns the first claim of the given type; duplicates after it are ignored.
        /// </summary>
        private bool TryGetClaim(string type, out Claim claim)
        {
            _claimsIdentityLock.EnterReadLock();

            try
            {
                claim = ClaimsIdentity.Claims.Where(x => x.Type == type).FirstOrDefault();

                return claim != null;
            }
            finally
            {
                _claimsIdentityLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Guid and Guid? are special-cased because Convert.ChangeType cannot produce a Guid from a
        /// string; everything else goes through IConvertible.
        /// </summary>
        private T ConvertClaimValue<T>(Claim claim, Type type)
        {
            if (type == typeof(Guid) || type == typeof(Guid?))
            {
                return (T)((object)Guid.Parse(claim.Value));
            }
            else
            {
                return (T)Convert.ChangeType(claim.Value, type);
            }
        }

        #endregion
    }
}
