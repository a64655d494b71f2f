using Avail.RevitPlugin.UI.Services;

namespace Avail.RevitPlugin.UI.Interfaces
{
    public interface IApplicationService : IService
    {
    }
}
