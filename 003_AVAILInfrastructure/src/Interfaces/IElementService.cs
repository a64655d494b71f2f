/*
 * Service that adds explicit Start and Stop calls to IService.
 */
namespace AVAIL.Infrastructure.Interfaces
{
    public interface IElementService : IService
    {
        void Start();

        void Stop();
    }
}
