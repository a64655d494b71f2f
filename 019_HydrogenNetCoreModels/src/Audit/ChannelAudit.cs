/*
 * Audit record of a channel's name, description and parameter template. Its Priority of 1 sorts it
 * first among audit types within one revision.
 */
using System;

namespace Hydrogen.Net.Core.Models.Audit
{
    public class ChannelAudit : AuditBase
    {
        public virtual string Description { get; set; }
        public virtual Nullable<Guid> Id { get; set; }
        public virtual string Name { get; set; }
        public virtual string ParameterTemplate { get; set; }
        public override int Priority { get { return 1; } }
    }
}
