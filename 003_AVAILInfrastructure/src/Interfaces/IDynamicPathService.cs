namespace AVAIL.Infrastructure.Interfaces
{
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Reads the dynamic path settings and paths, and stores new paths.
    /// </summary>
    public interface IDynamicPathService
    {
        /// <summary>
        /// Gets the dynamic path configuration.
        /// </summary>
        /// <returns></returns>
        Task<IList<IDynamicPathConfig>> GetDynamicPathConfigAsync(CancellationToken ct = default);

        /// <summary>
        /// Gets the dynamic paths.
        /// </summary>
        /// <returns></returns>
        Task<IList<IDynamicPath>> GetDynamicPathsAsync(CancellationToken ct = default);

        /// <summary>
        /// Adds a dynamic path.
        /// </summary>
        Task AddDynamicPathsAsync(IList<IDynamicPath> dynamicPaths, CancellationToken ct = default);
    }
}
