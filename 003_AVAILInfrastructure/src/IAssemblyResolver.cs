/*
 * Loads an assembly from the file path it is given.
 */
namespace AVAIL.Infrastructure
{
    public interface IAssemblyResolver
    {
        void LoadAssemblyFrom(string assemblyFilePath);
    }
}
