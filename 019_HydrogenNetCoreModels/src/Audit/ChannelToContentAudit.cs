/*
 * Audit record linking an AVAID item to a channel, with Priority 3 in revision ordering.
 */
using System;

namespace Hydrogen.Net.Core.Models.Audit
{
    public class ChannelToContentAudit : AuditBase
    {
        public virtual string AVAID { get; set; }
        public virtual Nullable<Guid> Channel { get; set; }
        public override int Priority { get { return 3; } }
    }
}
