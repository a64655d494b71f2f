using System.Linq;
using Autodesk.Revit.DB;
using Common.Logging;

namespace Avail.RevitPlugin.UI.Preprocessors
{
    /// <summary>
    /// Hides the paste warnings of a drafting view or legend copy. An error rolls the transaction
    /// back so the caller's retry runs; callers retry while the attempt is at most 3.
    /// </summary>
    public class DraftingViewHidePasteDuplicateTypesPreprocessor : IFailuresPreprocessor
    {
        private static readonly ILog LOG = LogManager.GetLogger("Avail.RevitPlugin.UI");
        private readonly int _attemptCount;

        public DraftingViewHidePasteDuplicateTypesPreprocessor(int attemptCount)
        {
            _attemptCount = attemptCount;
        }

        public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
        {
            failuresAccessor.DeleteAllWarnings();

            var errors = failuresAccessor.GetFailureMessages().Where(x => x.GetSeverity() == FailureSeverity.Error).ToList();
            if (!errors.Any())
            {
                return FailureProcessingResult.Continue;
            }

            foreach (var error in errors)
            {
                LOG.Warn($"Paste failure on attempt #{_attemptCount}: {error.GetDescriptionText()}");
            }

            var options = failuresAccessor.GetFailureHandlingOptions();
            options.SetClearAfterRollback(true);
            failuresAccessor.SetFailureHandlingOptions(options);
            return FailureProcessingResult.ProceedWithRollBack;
        }
    }
}
