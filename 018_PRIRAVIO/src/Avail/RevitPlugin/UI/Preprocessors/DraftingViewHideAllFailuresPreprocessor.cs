using Autodesk.Revit.DB;
using Common.Logging;

namespace Avail.RevitPlugin.UI.Preprocessors
{
    /// <summary>
    /// Used when errors are to be ignored: warnings are removed and errors with a resolution are
    /// resolved, so the drafting view or legend copy commits.
    /// </summary>
    public class DraftingViewHideAllFailuresPreprocessor : IFailuresPreprocessor
    {
        private static readonly ILog LOG = LogManager.GetLogger("Avail.RevitPlugin.UI");
        private readonly int _attemptCount;

        public DraftingViewHideAllFailuresPreprocessor(int attemptCount)
        {
            _attemptCount = attemptCount;
        }

        public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
        {
            failuresAccessor.DeleteAllWarnings();

            var result = FailureProcessingResult.Continue;
            foreach (var failure in failuresAccessor.GetFailureMessages())
            {
                if (failure.GetSeverity() == FailureSeverity.Error && failure.HasResolutions())
                {
                    LOG.Debug($"Resolving failure on attempt #{_attemptCount}: {failure.GetDescriptionText()}");
                    failuresAccessor.ResolveFailure(failure);
                    result = FailureProcessingResult.ProceedWithCommit;
                }
            }

            return result;
        }
    }
}
