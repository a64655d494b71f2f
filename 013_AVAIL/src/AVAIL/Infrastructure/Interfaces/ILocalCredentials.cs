/*
 * Describes local credentials as an IIdentity, with ids for the user, account, instance and
 * namespace, access and refresh tokens, names and email, group ids, licensing and anonymity flags,
 * and a claims identity. An indexer and GetObject look up values by claim type.
 */
using System;
using System.Collections.Generic;
using System.Security.Principal;
using System.Security.Claims;

namespace AVAIL.Infrastructure.Interfaces
{
    public interface ILocalCredentials : IIdentity 
    {
        Guid Id { get; set; }

        string AccessToken { get; set; }

        /// <summary>
        /// AccountId is the only nullable id here, so credentials may carry no account.
        /// </summary>
        Guid? AccountId { get; set; }

        string AnalyticsTrackingId { get; set; }

        Guid AvailUserId { get; set; }

        ClaimsIdentity ClaimsIdentity { get; }

        string DisplayName { get; set; }

        string Email { get; set; }

        string FirstName { get; set; }

        IEnumerable<Guid> GroupIds { get; }

        Guid InstanceId { get; set; }

        bool IsAnonymous { get; set; }

        bool IsLicensed { get; set; }

        bool IsPersistingLogin { get; }

        string LastName { get; set; }

        Guid NamespaceId { get; set; }

        string RefreshToken { get; set; }

        string this[string claimType] { get; }

        T GetObject<T>(string claimType);

        void Reset();
    }
}
