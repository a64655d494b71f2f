/*
 * Audit record of a content item's AVAID and title, with Priority 2 within a revision.
 */
namespace Hydrogen.Net.Core.Models.Audit
{
    public class ContentAudit : AuditBase
    {
        public virtual string AVAID { get; set; }
        public virtual string Title { get; set; }
        public override int Priority { get { return 2; } }
    }
}
