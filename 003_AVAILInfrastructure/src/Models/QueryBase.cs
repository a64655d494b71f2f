/*
 * Empty common base that lets differing clause types share one Must list.
 */
namespace AVAIL.Infrastructure.Models
{
    public abstract class QueryBase
    {
    }
}
