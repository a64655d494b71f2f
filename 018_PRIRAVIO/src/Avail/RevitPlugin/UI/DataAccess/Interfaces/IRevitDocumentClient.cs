using Avail.RevitPlugin.UI.ViewModels;

namespace Avail.RevitPlugin.UI.DataAccess.Interfaces
{
    /// <summary>
    /// Publishes a project and its element list to the desktop app.
    /// </summary>
    public interface IRevitDocumentClient
    {
        void SyncProject(ProjectViewModel revitProject);
    }
}
