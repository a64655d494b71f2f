/*
 * Joins container resolving and registering in one interface, with a finalize step. The generic
 * form also exposes the underlying container instance.
 */
namespace AVAIL.Infrastructure
{
    public interface IContainerExtension : IContainerProvider, IContainerRegistry
    {
        void FinalizeExtension();
    }

    public interface IContainerExtension<TContainer> : IContainerExtension
    {
        TContainer Instance { get; }
    }
}
