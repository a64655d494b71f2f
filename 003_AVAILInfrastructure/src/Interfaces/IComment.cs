namespace AVAIL.Infrastructure.Interfaces
{
    using System;

    /// <summary>
    /// A comment on a content item; IsSystem tells generated comments, such as the system comment
    /// of a flag, apart from ones written by users.
    /// </summary>
    public interface IComment : IDomainModel<Guid>
    {
        /// <summary>
        /// Gets or sets the content.
        /// </summary>
        /// <value>
        /// The content.
        /// </value>
        IContent Content { get; set; }

        /// <summary>
        /// Gets or sets the avail user identifier.
        /// </summary>
        /// <value>
        /// The avail user identifier.
        /// </value>
        Guid AvailUserId { get; set; }

        /// <summary>
        /// Gets or sets the email.
        /// </summary>
        /// <value>
        /// The email.
        /// </value>
        string Email { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is system.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is system; otherwise, <c>false</c>.
        /// </value>
        bool IsSystem { get; set; }

        /// <summary>
        /// Gets or sets the text.
        /// </summary>
        /// <value>
        /// The text.
        /// </value>
        string Text { get; set; }
    }
}
