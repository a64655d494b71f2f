/*
 * Two content strategies, named Hash and Path.
 */
namespace AVAIL.Infrastructure.Interfaces
{
    public enum ContentStrategy
    {
        Hash,
        Path
    }
}
