namespace AVAIL.Infrastructure.Interfaces
{
    public enum MemberType
    {
        Member,
        Owner
    }
}
