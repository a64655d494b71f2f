namespace AVAIL.Infrastructure.Interfaces
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Reads the tags (parameters) of a channel and of one content item in a channel.
    /// </summary>
    public interface IParameterService
    {
        /// <summary>
        /// Gets every tag used in the channel, each with the number of items carrying it.
        /// </summary>
        /// <param name="channel">The channel.</param>
        Task<IList<IChannelParameter>> GetParametersAsync(IChannel channel, CancellationToken ct = default);

        /// <summary>
        /// Gets the tags of one content item as seen in the channel.
        /// </summary>
        /// <param name="channel">The channel.</param>
        /// <param name="contentId">The content identifier.</param>
        Task<IList<IParameter>> GetParametersAsync(IChannel channel, Guid contentId, CancellationToken ct = default);
    }
}
