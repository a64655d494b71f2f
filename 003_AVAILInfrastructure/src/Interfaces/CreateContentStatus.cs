/*
 * Outcome of a create-content attempt: New, Old, or a lock, directory or generic failure, a
 * duplicate, a plan limit or a user exclusion.
 */
namespace AVAIL.Infrastructure.Interfaces
{
    public enum CreateContentStatus
    {
        New,
        Old,
        LockFailure,
        GenericFailure,
        Duplicate,
        DirectoryAccessFailure,
        LimitedByPlan,
        UserExcluded
    }
}
