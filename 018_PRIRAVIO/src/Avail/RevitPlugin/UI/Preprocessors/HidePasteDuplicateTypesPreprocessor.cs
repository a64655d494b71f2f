using Autodesk.Revit.DB;

namespace Avail.RevitPlugin.UI.Preprocessors
{
    /// <summary>
    /// Hides the warnings a paste raises (e.g. that duplicate types were renamed or reused);
    /// errors are left to the host.
    /// </summary>
    public class HidePasteDuplicateTypesPreprocessor : IFailuresPreprocessor
    {
        public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
        {
            failuresAccessor.DeleteAllWarnings();
            return FailureProcessingResult.Continue;
        }
    }
}
