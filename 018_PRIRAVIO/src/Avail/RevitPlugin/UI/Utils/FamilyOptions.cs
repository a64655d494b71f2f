using Autodesk.Revit.DB;

namespace Avail.RevitPlugin.UI.Utils
{
    /// <summary>
    /// Load options that answer the host's questions without a prompt: a family already in the
    /// project is loaded again so missing types are added, and the values of its existing
    /// parameters are kept; a shared nested family keeps the version in the family being loaded.
    /// </summary>
    public class FamilyOptions : IFamilyLoadOptions
    {
        public bool OnFamilyFound(bool familyInUse, out bool overwriteParameterValues)
        {
            overwriteParameterValues = false;
            return true;
        }

        public bool OnSharedFamilyFound(Family sharedFamily, bool familyInUse, out FamilySource source, out bool overwriteParameterValues)
        {
            source = FamilySource.Family;
            overwriteParameterValues = false;
            return true;
        }
    }
}
