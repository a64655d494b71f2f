using System.Collections.Generic;

namespace Avail.RevitPlugin.UI.DataAccess.Interfaces
{
    /// <summary>
    /// The most recently viewed views of each project.
    /// </summary>
    public interface IRecentViewsManager
    {
        void UpdateRecentView(string projectId, string uniqueId);

        List<ViewEntry> GetRecentViews(string projectId);
    }
}
