namespace Avail.RevitPlugin.UI.Services
{
    /// <summary>
    /// A plug-in service; Initialize runs when the service is built.
    /// </summary>
    public interface IService
    {
        void Initialize();
    }
}
