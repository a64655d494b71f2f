/*
 * Hands out event objects by type; each type must derive from EventBase and have a parameterless
 * constructor.
 */
namespace AVAIL.Infrastructure.Events
{
    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }
}
