/*
 * Holds the signed-in user's identity, built from a list of claims. Each constructor stores the
 * list and then runs Initialize once. Initialize copies typed values of known claim types into
 * backing fields. After that, the property setters change only those fields and never the claims.
 * GetObject and the indexer read the claim list directly, and GetObject's lookup takes a reader
 * lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Threading;

namespace Avail.RevitPlugin.UI.Models;

public class AvailCredentials
{
    private Guid mAvailUserId;
    private string mEmail;
    private Guid mInstanceId;
    /// <summary>
    /// Nullable, so it stays null when no "PlanId" claim is present.
    /// </summary>
    private Guid? mAccountId;
    private bool mIsLicensed;
    private Guid mNamespaceId;
    private string mAnalyticsTrackingId;
    private string? mFirstName;
    private string? mLastName;
    private string mDisplayName;
    private string mThumbnailLocation;
    private bool mCanSeeProjectMode;
    private bool mCanSeeThumbnailGenerator;
    private string mAccessToken;

    public virtual Guid InstanceId
    {
        get { return mInstanceId; }
        set { mInstanceId = value; }
    }

    public virtual Guid AvailUserId
    {
        get { return mAvailUserId; }
        set { mAvailUserId = value; }
    }

    public virtual Guid? AccountId
    {
        get { return mAccountId; }
        set { mAccountId = value; }
    }

    public virtual string? Email
    {
        get { return mEmail; }
        set { mEmail = value; }
    }

    public virtual Guid NamespaceId
    {
        get { return mNamespaceId; }
        set { mNamespaceId = value; }
    }

    public virtual bool IsLicensed
    {
        get { return mIsLicensed; }
        set { mIsLicensed = value; }
    }

    public virtual string? AnalyticsTrackingId
    {
        get { return mAnalyticsTrackingId; }
        set { mAnalyticsTrackingId = value; }
    }

    public virtual string ThumbnailLocation
    {
        get { return mThumbnailLocation; }
        set { mThumbnailLocation = value; }
    }

    public virtual bool CanSeeProjectMode
    {
        get { return mCanSeeProjectMode; }
        set { mCanSeeProjectMode = value; }
    }

    public virtual bool CanSeeThumbnailGenerator
    {
        get { return mCanSeeThumbnailGenerator; }
        set { mCanSeeThumbnailGenerator = value; }
    }

    /// <summary>
    /// Returns the raw string of the first claim with exactly this type, unconverted, or an empty
    /// string if there is none.
    /// </summary>
    public virtual string this[string claimType] => mClaims.FirstOrDefault(x => x.Type == claimType)?.Value ?? string.Empty;

    /// <summary>
    /// This is the live list: claims added later do not update the properties Initialize already
    /// filled.
    /// </summary>
    public virtual List<Claim> Claims
    {
        get { return mClaims; }
    }

    public virtual string? FirstName
    {
        get { return mFirstName; }
        set { mFirstName = value; }
    }

    public virtual string? LastName
    {
        get { return mLastName; }
        set { mLastName = value; }
    }

    public virtual string DisplayName
    {
        get { return mDisplayName; }
        set { mDisplayName = value; }
    }

    public virtual string? AccessToken
    {
        get { return mAccessToken; }
        set { mAccessToken = value; }
    }


    private readonly List<Claim> mClaims;
    /// <summary>
    /// Taken for reading in TryGetClaim around each lookup.
    /// </summary>
    private readonly ReaderWriterLockSlim _claimsLock = new ReaderWriterLockSlim();

    public AvailCredentials()
    {
        mClaims = new List<Claim>();
        Initialize();
    }

    /// <summary>
    /// Keeps the caller's list itself, so later changes to it show through Claims, the indexer and
    /// GetObject.
    /// </summary>
    public AvailCredentials(List<Claim> claims)
    {
        mClaims = claims;
        Initialize();
    }

    /// <summary>
    /// Gives default(T) when the claim is missing: Guid.Empty, false or null. An unparseable value
    /// throws rather than returning the default.
    /// </summary>
    public virtual T? GetObject<T>(string claimType)
    {
        Claim claim;
        if (TryGetClaim(claimType, out claim))
        {
            return ConvertClaimValue<T>(claim, typeof(T));
        }

        return default(T);
    }

    /// <summary>
    /// Runs once from each constructor after mClaims is set; when a type occurs twice, the first
    /// claim wins.
    /// </summary>
    private void Initialize()
    {
        mAvailUserId = GetObject<Guid>("AvailId");
        mAccountId = GetObject<Guid?>("PlanId");
        mEmail = GetObject<string>("Email");
        mInstanceId = GetObject<Guid>("InstanceId");
        mIsLicensed = GetObject<bool>("IsLicensed");
        mNamespaceId = GetObject<Guid>("NamespaceId");
        mAnalyticsTrackingId = GetObject<string>("AnalyticsTrackingId");
        mFirstName = GetObject<string>("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/givenname");
        mLastName = GetObject<string>("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/surname");
        mThumbnailLocation = GetObject<string>("ThumbnailLocation");
        mCanSeeProjectMode = GetObject<bool>("Plugin.SeeProjectMode");
        mCanSeeThumbnailGenerator = GetObject<bool>("Plugin.SeeThumbnailGenerator");

        // With both names missing this yields a single space, since null concatenates as empty.
        mDisplayName = mFirstName + " " + mLastName;
        mAccessToken = GetObject<string>("AccessToken");
    }

    /// <summary>
    /// Only the first claim of the type is returned; claim stays null when none matches.
    /// </summary>
    private bool TryGetClaim(string type, out Claim claim)
    {
        _claimsLock.EnterReadLock();
        try
        {
            claim = mClaims.FirstOrDefault(x => x.Type == type);
            return claim != null;
        }
        finally
        {
            _claimsLock.ExitReadLock();
        }
    }

    private T ConvertClaimValue<T>(Claim claim, Type type)
    {
        // Guid and Guid? are parsed here because Convert.ChangeType cannot turn a string into a
        // Guid or into a Nullable type.
        if (type == typeof(Guid) || type == typeof(Guid?))
        {
            return (T)(object)Guid.Parse(claim.Value);
        }

        // For example "True" with bool gives true, and string values come back unchanged.
        return (T)Convert.ChangeType(claim.Value, type);
    }
}
