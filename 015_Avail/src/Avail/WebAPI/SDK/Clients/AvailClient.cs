/*
 * Exposes the service's resource areas as typed sub-clients that all share one request context.
 * Each property getter builds a fresh sub-client on every access and passes it the
 * `_requestContext` held by `AvailClientBase`. Sub-clients keep no state of their own between
 * accesses, so settings carried by that context are visible to every sub-client. The public
 * constructors hand a login service, and optionally a claims identity, to the base class. The
 * protected constructor takes an existing HTTP client and request context for derived types.
 */
using AVAIL.Infrastructure.Interfaces;
using AVAIL.Infrastructure.Models;
using Avail.WebAPI.SDK.Clients.Internal;
using Avail.WebAPI.SDK.Exceptions;
using Avail.WebAPI.SDK.Paths;
using Hydrogen.Net.Core.Models;
using Microsoft.AspNet.SignalR.Client;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Security.Claims;
using Common.Logging;

namespace Avail.WebAPI.SDK.Clients
{
    /// <summary>
    /// Derived from `AvailClientBase`, which owns `_requestContext` and its setup for each
    /// constructor overload.
    /// </summary>
    public class AvailClient : AvailClientBase
    {
        /// <summary>
        /// A new instance is returned on each access, so `client.Channels` read twice yields two
        /// objects bound to the same context.
        /// </summary>
        public ChannelClient Channels => new ChannelClient(_requestContext);
        public ConnectorsClient Connectors => new ConnectorsClient(_requestContext);
        public ContentClient Content => new ContentClient(_requestContext);
        public LoginClient Login => new LoginClient(_requestContext);
        public PlansClient Plans => new PlansClient(_requestContext);
        public RecentSearchesClient RecentSearches => new RecentSearchesClient(_requestContext);
        public SynchronizationClient Synchronizations => new SynchronizationClient(_requestContext);
        public UsersClient Users => new UsersClient(_requestContext);
        public ApplicationsClient Applications => new ApplicationsClient(_requestContext);
        public ChannelGroupsClient ChannelGroups => new ChannelGroupsClient(_requestContext);
        public DynamicPathsClient DynamicPaths => new DynamicPathsClient(_requestContext);
        public KeyCardsClient KeyCards => new KeyCardsClient(_requestContext);
        public LinksClient Links => new LinksClient(_requestContext);
        /// <summary>
        /// Despite the property name, this returns a `CategoriesClient`.
        /// </summary>
        public CategoriesClient RelatedContent => new CategoriesClient(_requestContext);
        public ApplicationConfigurationClient ApplicationConfiguration => new ApplicationConfigurationClient(_requestContext);
        public PaletteClient Palette => new PaletteClient(_requestContext);
        public ElementClient Elements => new ElementClient(_requestContext);

        /// <summary>
        /// Forwards only the login service, so identity handling is left to the base class.
        /// </summary>
        public AvailClient(ILoginService loginService)
            : base(loginService)
        { }

        /// <summary>
        /// `allowAnonymous` defaults to false, so omitting it keeps the base class's non-anonymous
        /// behaviour.
        /// </summary>
        public AvailClient(ILoginService loginService, ClaimsIdentity claimsIdentity, bool allowAnonymous = false)
            : base(loginService, claimsIdentity, allowAnonymous)
        { }

        /// <summary>
        /// Lets a subclass supply its own `HttpClient` and an already built `RequestContext`
        /// instead of a login service.
        /// </summary>
        protected AvailClient(HttpClient client, RequestContext requestContext)
            : base(client, requestContext)
        { }
    }
}
