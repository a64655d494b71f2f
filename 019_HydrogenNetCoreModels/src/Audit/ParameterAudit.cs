/*
 * Audit record of one key/value parameter on an AVAID item. Its Priority of 5 sorts it last among
 * the audit types within a revision.
 */
using System;

namespace Hydrogen.Net.Core.Models.Audit
{
    public class ParameterAudit : AuditBase
    {
        public virtual Nullable<Guid> Id { get; set; }
        public virtual string AVAID { get; set; }
        public virtual string Key { get; set; }
        public virtual string Value { get; set; }
        public override int Priority { get { return 5; } }
    }
}
