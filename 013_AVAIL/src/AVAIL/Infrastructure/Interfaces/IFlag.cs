/*
 * Describes a flag, which exposes only a read-only parameter.
 */
namespace AVAIL.Infrastructure.Interfaces
{
    public interface IFlag
    {
        IParameter Parameter { get; }
    }
}
