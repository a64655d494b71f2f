using Autodesk.Revit.DB;

namespace Avail.RevitPlugin.UI.Preprocessors
{
    /// <summary>
    /// Hides every failure: warnings are removed and errors that have a resolution are resolved,
    /// so the transaction commits without a dialog.
    /// </summary>
    public class HideAllFailuresPreprocessor : IFailuresPreprocessor
    {
        public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
        {
            failuresAccessor.DeleteAllWarnings();

            var result = FailureProcessingResult.Continue;
            foreach (var failure in failuresAccessor.GetFailureMessages())
            {
                if (failure.GetSeverity() == FailureSeverity.Error && failure.HasResolutions())
                {
                    failuresAccessor.ResolveFailure(failure);
                    result = FailureProcessingResult.ProceedWithCommit;
                }
            }

            return result;
        }
    }
}
