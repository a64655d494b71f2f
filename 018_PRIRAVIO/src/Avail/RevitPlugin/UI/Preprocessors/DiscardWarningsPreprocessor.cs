using Autodesk.Revit.DB;

namespace Avail.RevitPlugin.UI.Preprocessors
{
    /// <summary>
    /// Removes every warning so the host shows none; errors are left to the host.
    /// </summary>
    public class DiscardWarningsPreprocessor : IFailuresPreprocessor
    {
        public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
        {
            failuresAccessor.DeleteAllWarnings();
            return FailureProcessingResult.Continue;
        }
    }
}
