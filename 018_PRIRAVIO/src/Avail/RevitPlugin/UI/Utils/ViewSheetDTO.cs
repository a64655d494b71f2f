using Autodesk.Revit.DB;

namespace Avail.RevitPlugin.UI.Utils
{
    /// <summary>
    /// A sheet to copy into the target document and what to do when it already exists there.
    /// </summary>
    public class ViewSheetDTO
    {
        public ViewSheetDTO(ViewSheet viewSheet, DuplicateOption duplicateOption)
        {
            ViewSheet = viewSheet;
            DuplicateOption = duplicateOption;
        }

        public ViewSheet ViewSheet { get; set; }

        public DuplicateOption DuplicateOption { get; set; }
    }
}
