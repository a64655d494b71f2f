using AVAIL.Infrastructure.Interfaces;
using System;

namespace Hydrogen.Net.Core.Models
{
    /// <summary>
    /// Links one user to one channel together with a permission claim string.
    /// </summary>
    public class ChannelPermission : IChannelPermission
    {
        #region Properties

        public virtual Guid Id { get; set; }

        /// <summary>
        ///     Gets/sets the <see cref="Guid" /> for the <see cref="Channel" /> being shared.
        /// </summary>
        public virtual Guid ChannelId { get; set; }

        /// <summary>
        ///     Gets/sets the <see cref="Guid" /> for the <see cref="User" /> receiving the share.
        /// </summary>
        public virtual Guid AvailUserId { get; set; }

        /// <summary>
        /// Gets/sets the permission claim assigned to the shared user.
        /// </summary>
        public virtual string PermissionClaim { get; set; }

        /// <summary>
        /// Still serialized and mapped, so it stays while callers may read it.
        /// </summary>
        [Obsolete("Property is no longer used. See ChannelFollow class.")]
        public virtual bool IsSubscribed { get; set; }

        #endregion
    }
}
