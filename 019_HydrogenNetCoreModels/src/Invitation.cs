/*
 * Carries an email address, a channel Guid and a permission string as plain settable properties,
 * with no validation.
 */
using AVAIL.Infrastructure.Interfaces;
using System;

namespace Hydrogen.Net.Core.Models
{
    public class Invitation
    {
        #region Properties

        public virtual string Email { get; set; }
        public virtual Guid ChannelId { get; set; }
        public virtual string Permission { get; set; }
       
        #endregion
    }
}
