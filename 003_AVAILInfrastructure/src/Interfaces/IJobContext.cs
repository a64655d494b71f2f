/*
 * Job context made of a context kind plus named values read through GetValue<T>.
 */
namespace AVAIL.Infrastructure.Interfaces
{
    public interface IJobContext 
    {
        JobContexts JobContextType { get; set; }
        T GetValue<T>(string name);
    }
}
