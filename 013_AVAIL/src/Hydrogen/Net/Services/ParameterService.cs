using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AVAIL.Infrastructure.Interfaces;
using Avail.WebAPI.SDK.Clients;

namespace Hydrogen.Net.Services
{
    /// <summary>
    /// Reads channel and content tags through the channel client of the web API.
    /// </summary>
    public class ParameterService : AServiceBase, IParameterService
    {
        public ParameterService(ILoginService loginService) : base(loginService) { }

        /// <summary>
        /// A channel without tags gives an empty list.
        /// </summary>
        public async Task<IList<IChannelParameter>> GetParametersAsync(IChannel channel, CancellationToken ct = default)
        {
            var parameters = await Clients().Channels.GetParametersAsync(channel, false, ct).ConfigureAwait(false);
            return parameters?.Cast<IChannelParameter>().ToList() ?? new List<IChannelParameter>();
        }

        /// <summary>
        /// Content without tags gives an empty list.
        /// </summary>
        public async Task<IList<IParameter>> GetParametersAsync(IChannel channel, Guid contentId, CancellationToken ct = default)
        {
            var parameters = await Clients().Channels.GetParametersAsync(channel, contentId, ct).ConfigureAwait(false);
            return parameters?.Cast<IParameter>().ToList() ?? new List<IParameter>();
        }
    }
}
