/*
 * Abstract base service whose constructor calls the virtual Initialize hook, which does nothing
 * unless overridden.
 */
namespace Avail.RevitPlugin.UI.Services
{
    public abstract class AServiceBase : IService
    {
        public AServiceBase()
        {
            Initialize();
        }
        public virtual void Initialize()
        {
        }
    }
}
