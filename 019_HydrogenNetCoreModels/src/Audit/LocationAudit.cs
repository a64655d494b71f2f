/*
 * Audit record of a location value for an AVAID item, with Priority 4 within a revision.
 */
namespace Hydrogen.Net.Core.Models.Audit
{
    public class LocationAudit : AuditBase
    {
        public virtual string AVAID { get; set; }
        public virtual string Value { get; set; }
        public override int Priority { get { return 4; } }
    }
}
