using Autodesk.Revit.DB;

namespace Avail.RevitPlugin.UI.Utils
{
    /// <summary>
    /// Where a view is referenced on a sheet: the sheet's number and name, the detail number, and
    /// the referenced view's id when it was looked up (null otherwise).
    /// </summary>
    public class SheetRefInfo
    {
        public SheetRefInfo(string sheetNumber, string sheetName, string detailNumber, ElementId viewId)
        {
            SheetNumber = sheetNumber;
            SheetName = sheetName;
            DetailNumber = detailNumber;
            ViewId = viewId;
        }

        public string SheetNumber { get; }

        public string SheetName { get; }

        public string DetailNumber { get; }

        public ElementId ViewId { get; }
    }
}
