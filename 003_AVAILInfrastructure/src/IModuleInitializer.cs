/*
 * Initializes the module described by the given module info.
 */
namespace AVAIL.Infrastructure
{
    public interface IModuleInitializer
    {
        void Initialize(IModuleInfo moduleInfo);
    }
}
