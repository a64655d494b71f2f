/*
 * Describes an identity provider: client id, protocol, authority, issuer and endpoints, with
 * default OpenID scopes.
 */
using AVAIL.Infrastructure.Interfaces;
using System;

namespace Hydrogen.Net.Core.Models
{
    public class Provider : DomainModel<Guid>, IProvider
    {
        /// <summary>
        /// The default scopes ask for offline_access, which lets the provider return refresh
        /// tokens.
        /// </summary>
        public string Scopes { get; set; } = "openid profile roles offline_access";

        public Provider() { }

        /// <summary>
        /// The cast throws unless the source derives from DomainModel&lt;Guid&gt;. RedirectUri and
        /// ConfigEndpoint are not copied, and Scopes keeps its default.
        /// </summary>
        public Provider(IProvider provider): base((DomainModel<Guid>)provider) 
        {
            ProviderId = provider.ProviderId;
            ClientId = provider.ClientId;
            Protocol = provider.Protocol;
            Authority = provider.Authority;
            Name = provider.Name;
            Issuer = provider.Issuer;
        }

        public Guid ProviderId { get; set; }
        public string ClientId { get; set; }
        public string Protocol { get; set; }
        public string Authority { get; set; }
        public string Name { get; set; }
        public string RedirectUri { get; set; }
        public string ConfigEndpoint { get; set; }
        public string Issuer { get; set; }
    }
}
