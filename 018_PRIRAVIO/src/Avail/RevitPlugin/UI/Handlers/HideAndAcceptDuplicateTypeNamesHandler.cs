using Autodesk.Revit.DB;

namespace Avail.RevitPlugin.UI.Handlers
{
    /// <summary>
    /// When pasted types have the same names as types already in the target document, the
    /// target's types are used and no dialog is shown.
    /// </summary>
    public class HideAndAcceptDuplicateTypeNamesHandler : IDuplicateTypeNamesHandler
    {
        public DuplicateTypeAction OnDuplicateTypeNamesFound(DuplicateTypeNamesHandlerArgs args)
        {
            return DuplicateTypeAction.UseDestinationTypes;
        }
    }
}
