namespace AVAIL.Infrastructure.Models
{
    public enum VisibilityState
    {
        All,
        Active,
        Hidden
    }
}
