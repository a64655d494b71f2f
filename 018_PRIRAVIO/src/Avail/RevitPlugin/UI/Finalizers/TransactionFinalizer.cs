using Autodesk.Revit.DB;
using Common.Logging;

namespace Avail.RevitPlugin.UI.Finalizers
{
    /// <summary>
    /// Logs how a copy transaction ended.
    /// </summary>
    public class TransactionFinalizer : ITransactionFinalizer
    {
        private static readonly ILog LOG = LogManager.GetLogger("Avail.RevitPlugin.UI");

        public void OnCommitted(Document document, string strTransactionName)
        {
            LOG.Debug($"Transaction '{strTransactionName}' committed in '{document?.Title}'");
        }

        public void OnRolledBack(Document document, string strTransactionName)
        {
            LOG.Warn($"Transaction '{strTransactionName}' rolled back in '{document?.Title}'");
        }
    }
}
