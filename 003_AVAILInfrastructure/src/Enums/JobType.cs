/*
 * Names the two kinds of job: publish and thumbnail.
 */
namespace AVAIL.Infrastructure.Enums
{
    public enum JobType
    {
        Publish,
        Thumbnail
    }
}
