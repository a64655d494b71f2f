namespace AVAIL.Infrastructure.Interfaces
{
    public enum ShareStatus
    {
        Awaiting,
        Invited,
        Added
    }
}
