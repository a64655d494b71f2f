/*
 * Describes a service that can be disconnected and have its task factory reset.
 */
namespace AVAIL.Infrastructure.Interfaces
{
    public interface IService
    {
        void Disconnect();
        void ResetTaskFactory();
    }
}
