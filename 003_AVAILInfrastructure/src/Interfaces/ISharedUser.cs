namespace AVAIL.Infrastructure.Interfaces
{
    /// <summary>
    /// A user or group a channel is shared with, identified by Email.
    /// </summary>
    public interface ISharedUser
    {
        string Email { get; set; }

        string DisplayName { get; set; }

        ShareStatus Status { get; set; }

        SharePermissions Permission { get; set; }

        MemberType Membership { get; set; }
    }
}
