using System;

namespace AVAIL.Infrastructure.Interfaces
{
    /// <summary>
    /// An exclusion filter kept for the whole account, together with details of the user who made
    /// it.
    /// </summary>
    public interface IGlobalExclusionFilter
    {
        /// <summary>
        /// Gets or sets the filter.
        /// </summary>
        /// <value>
        /// The filter.
        /// </value>
        IIndexFilter Filter { get; set; }

        /// <summary>
        /// Gets or sets the filter id.
        /// </summary>
        /// <value>
        /// The filter id.
        /// </value>
        Guid FilterId { get; set; }

        /// <summary>
        /// Gets or sets the authentication id.
        /// </summary>
        /// <value>
        /// The authentication id.
        /// </value>
        Guid AuthId { get; set; }

        /// <summary>
        /// Gets or sets the name of the authentication.
        /// </summary>
        /// <value>
        /// The name of the authentication.
        /// </value>
        string AuthName { get; set; }

        /// <summary>
        /// Gets or sets the authentication email.
        /// </summary>
        /// <value>
        /// The authentication email.
        /// </value>
        string AuthEmail { get; set; }

        /// <summary>
        /// Gets or sets the date created.
        /// </summary>
        /// <value>
        /// The date created.
        /// </value>
        DateTime DateCreated { get; set; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        string Description { get; set; }
    }
}
