// Plain stand-in for the CAD host's API (namespace Autodesk.Revit.DB): the project browser's
// organization of views, schedules and sheets into folders, only what the project's code calls.
// There is no project browser, so no element sits in a folder.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class FolderItemInfo
    {
        public string Name { get; }
    }

    public class BrowserOrganization
    {
        public static BrowserOrganization GetCurrentBrowserOrganizationForViews(Document document) => new BrowserOrganization();
        public static BrowserOrganization GetCurrentBrowserOrganizationForSchedules(Document document) => new BrowserOrganization();
        public static BrowserOrganization GetCurrentBrowserOrganizationForSheets(Document document) => new BrowserOrganization();

        /// <summary>The folders the element sits in, outermost first: none.</summary>
        public IList<FolderItemInfo> GetFolderItems(ElementId elementId) => new List<FolderItemInfo>();
    }
}
