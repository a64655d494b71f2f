/*
 * Base for audit records: shared revision, user, application and timestamp fields, and an ordering
 * that sorts by RevisionId and then by the fixed Priority each subclass returns.
 */
using System;

namespace Hydrogen.Net.Core.Models.Audit
{
    public abstract class AuditBase : IComparable<AuditBase>
    {
        public virtual Nullable<Guid> Application { get; set; }
        public virtual DateTime DateCreated { get; set; }
        public virtual DateTime DateModified { get; set; }
        public virtual Nullable<int> RevisionId { get; set; }
        public virtual Nullable<RevisionType> RevisionType { get; set; }
        public virtual Nullable<Guid> User { get; set; }
        public abstract int Priority { get; }

        public int CompareTo(AuditBase other)
        {
            if (other == null)
            {
                return 1;
            }

            // This record's RevisionId must have a value, because .Value throws otherwise. The
            // other's RevisionId is boxed, and a null boxes to null, which int.CompareTo treats as
            // smaller, giving 1.
            int result = this.RevisionId.Value.CompareTo(other.RevisionId);
            if (result == 0)
            {
                result = this.Priority.CompareTo(other.Priority);
            }

            return result;
        }
    }
}
