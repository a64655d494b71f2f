namespace AVAIL.Infrastructure.Interfaces
{
    using System;

    /// <summary>
    /// Defines a flag kind for an account; when RequiresComment is true, AddFlagAsync must be given
    /// a comment.
    /// </summary>
    public interface IFlagConfiguration : IDomainModel<Guid>
    {
        /// <summary>
        /// Gets or sets the account id.
        /// </summary>
        /// <value>
        /// The account id.
        /// </value>
        Guid AccountId { get; set; }

        /// <summary>
        /// Gets or sets the key.
        /// </summary>
        /// <value>
        /// The key.
        /// </value>
        string Key { get; set; }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        string Value { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance requires comment.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance requires comment; otherwise, <c>false</c>.
        /// </value>
        bool RequiresComment { get; set; }

        /// <summary>
        /// Gets or sets a bool if the flag is a counter
        /// </summary>
        [Obsolete("This is not used and should always return false.")]
        bool IsCounter { get; set; }

        /// <summary>
        /// Gets or sets the color.
        /// </summary>
        /// <value>
        /// The color.
        /// </value>
        string Color { get; set; }

        /// <summary>
        /// Marks a configuration meant to apply beyond a single channel.
        /// </summary>
        bool IsGlobal { get; set; }
    }
}
