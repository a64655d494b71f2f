using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Avail.RevitPlugin.UI.RevitCommands
{
    /// <summary>
    /// The single element selected in the active document, which the context-menu commands act on.
    /// </summary>
    internal static class ContextMenuSelection
    {
        public static Element GetSelectedElement(UIApplication application)
        {
            var uiDocument = application?.ActiveUIDocument;
            if (uiDocument == null)
            {
                return null;
            }

            var ids = uiDocument.Selection.GetElementIds();
            return ids.Count == 1 ? uiDocument.Document.GetElement(ids.First()) : null;
        }

        /// <summary>
        /// The name the element is listed under: a family instance by its family, a type or any
        /// other element by its own name.
        /// </summary>
        public static string GetListedName(Element element)
        {
            if (element is FamilyInstance familyInstance && familyInstance.Symbol != null)
            {
                return familyInstance.Symbol.FamilyName;
            }

            if (element is Group group && group.GroupType != null)
            {
                return group.GroupType.Name;
            }

            return element.Name;
        }
    }
}
