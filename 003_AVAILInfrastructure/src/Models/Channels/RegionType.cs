namespace AVAIL.Infrastructure.Models.Channels
{
    public enum RegionType
    {
        Lens,
        ContentPreview,
        Details
    }
}
