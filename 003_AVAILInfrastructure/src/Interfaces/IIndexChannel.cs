namespace AVAIL.Infrastructure.Interfaces
{
    using System;

    /// <summary>
    /// A simplified channel passed to the indexing service.
    /// </summary>
    public interface IIndexChannel
    {
        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        Guid Id { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        string Name { get; set; }
    }
}
