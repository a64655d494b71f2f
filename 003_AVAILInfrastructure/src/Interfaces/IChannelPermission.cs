namespace AVAIL.Infrastructure.Interfaces
{
    using System;

    /// <summary>
    /// Grants one user a permission claim on one channel, and records whether that user is
    /// subscribed to it.
    /// </summary>
    public interface IChannelPermission
    {
        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        Guid Id { get; set; }

        /// <summary>
        /// Gets or sets the channel identifier.
        /// </summary>
        /// <value>
        /// The channel identifier.
        /// </value>
        Guid ChannelId { get; set; }

        /// <summary>
        /// Gets or sets the avail user identifier.
        /// </summary>
        /// <value>
        /// The avail user identifier.
        /// </value>
        Guid AvailUserId { get; set; }

        /// <summary>
        /// Gets or sets the permission claim.
        /// </summary>
        /// <value>
        /// The permission claim.
        /// </value>
        string PermissionClaim { get; set; }


        /// <summary>
        /// Subscription state of this user for ChannelId, stored next to the permission.
        /// </summary>
        bool IsSubscribed { get; set; }
    }
}
