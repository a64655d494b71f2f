/*
 * Read-only bundle of a flag's parameter with a system comment and a user comment.
 */
namespace AVAIL.Infrastructure.Interfaces
{
    public interface IFlag
    {
        IParameter Parameter { get; }
        IComment SystemComment { get; }
        IComment UserComment { get; }
    }
}
