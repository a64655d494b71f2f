namespace AVAIL.Infrastructure.Interfaces
{
    using System;

    /// <summary>
    /// Defines the layout of a domain model.
    /// </summary>
    /// <typeparam name="TId">The type of the identifier.</typeparam>
    public interface IDomainModel<TId>
    {
        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        TId Id { get; set; }

        /// <summary>
        /// Gets or sets the date created.
        /// </summary>
        /// <value>
        /// The date created.
        /// </value>
        DateTime DateCreated { get; set; }

        /// <summary>
        /// Gets or sets the date modified.
        /// </summary>
        /// <value>
        /// The date modified.
        /// </value>
        DateTime DateModified { get; set; }
    }
}
