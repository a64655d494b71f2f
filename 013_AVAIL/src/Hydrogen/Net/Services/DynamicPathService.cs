using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AVAIL.Infrastructure.Interfaces;
using Avail.WebAPI.SDK.Clients;

namespace Hydrogen.Net.Services
{
    /// <summary>
    /// Dynamic path settings and paths of the signed-in user's plan through the dynamic paths
    /// client of the web API.
    /// </summary>
    public class DynamicPathService : AServiceBase, IDynamicPathService
    {
        public DynamicPathService(ILoginService loginService) : base(loginService) { }

        private DynamicPathsClient DynamicPaths()
        {
            return Clients().DynamicPaths;
        }

        public async Task<IList<IDynamicPathConfig>> GetDynamicPathConfigAsync(CancellationToken ct = default)
        {
            var configs = await DynamicPaths().GetDynamicPathConfigAsync(ct).ConfigureAwait(false);
            return configs?.Cast<IDynamicPathConfig>().ToList() ?? new List<IDynamicPathConfig>();
        }

        public async Task<IList<IDynamicPath>> GetDynamicPathsAsync(CancellationToken ct = default)
        {
            var paths = await DynamicPaths().GetDynamicPathsAsync(ct).ConfigureAwait(false);
            return paths?.Cast<IDynamicPath>().ToList() ?? new List<IDynamicPath>();
        }

        public Task AddDynamicPathsAsync(IList<IDynamicPath> dynamicPaths, CancellationToken ct = default)
        {
            return DynamicPaths().AddDynamicPathsAsync(dynamicPaths, ct);
        }
    }
}
