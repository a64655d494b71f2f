namespace AVAIL.Infrastructure.Interfaces
{
    /// <summary>
    /// The desktop's link to the CAD plug-in. Its calls are declared where their callers are built.
    /// </summary>
    public interface IPluginService
    {
    }
}
