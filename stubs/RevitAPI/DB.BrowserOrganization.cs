// Plain stand-in for the CAD host's API (namespace Autodesk.Revit.DB): the project browser's
// organization of views, schedules and sheets into folders, only what the project's code calls.
// Without a browser the folders are what was recorded with SetFolderItems; an element without any
// recorded folder sits in none.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Autodesk.Revit.DB
{
    public class FolderItemInfo
    {
        public FolderItemInfo(ElementId elementId, string name)
        {
            ElementId = elementId;
            Name = name;
        }

        public ElementId ElementId { get; }
        public string Name { get; }
    }

    public class BrowserOrganization
    {
        private static readonly ConditionalWeakTable<Document, BrowserOrganization> ForViews = new ConditionalWeakTable<Document, BrowserOrganization>();
        private static readonly ConditionalWeakTable<Document, BrowserOrganization> ForSchedules = new ConditionalWeakTable<Document, BrowserOrganization>();
        private static readonly ConditionalWeakTable<Document, BrowserOrganization> ForSheets = new ConditionalWeakTable<Document, BrowserOrganization>();

        private readonly Dictionary<ElementId, IList<FolderItemInfo>> _folders = new Dictionary<ElementId, IList<FolderItemInfo>>();

        public static BrowserOrganization GetCurrentBrowserOrganizationForViews(Document document) => ForViews.GetOrCreateValue(document);
        public static BrowserOrganization GetCurrentBrowserOrganizationForSchedules(Document document) => ForSchedules.GetOrCreateValue(document);
        public static BrowserOrganization GetCurrentBrowserOrganizationForSheets(Document document) => ForSheets.GetOrCreateValue(document);

        /// <summary>The folders the element sits in, outermost first.</summary>
        public IList<FolderItemInfo> GetFolderItems(ElementId elementId)
            => _folders.TryGetValue(elementId, out var items) ? new List<FolderItemInfo>(items) : new List<FolderItemInfo>();

        /// <summary>Records the folders an element sits in (the host reads them from the browser settings).</summary>
        public void SetFolderItems(ElementId elementId, IList<FolderItemInfo> folderItems) => _folders[elementId] = folderItems;
    }
}
