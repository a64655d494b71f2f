using System.Threading;
using System.Threading.Tasks;
using AVAIL.Infrastructure.Interfaces;
using Avail.WebAPI.SDK.Clients;

namespace Hydrogen.Net.Services
{
    /// <summary>
    /// Stores and fetches links through the web API's links client, as the signed-in user.
    /// </summary>
    public class LinkService : AServiceBase, ILinkService
    {
        #region constructors
        public LinkService(ILoginService loginService)
            : base(loginService)
        {
        }
        #endregion

        #region methods
        public Task<ILink> GetLinkAsync(string id, CancellationToken ct = default)
        {
            return Links().GetLinkAsync(id, ct);
        }

        public Task<string> CreateLinkAsync(ILink link, CancellationToken ct = default)
        {
            return Links().CreateLinkAsync(link, ct);
        }

        private LinksClient Links()
        {
            return Clients().Links;
        }
        #endregion
    }
}
