using ArchVision.Ghost.Net.Utility;
using Autodesk.Revit.UI;
using log4net;

namespace RenveLia.RevitCommands
{
    /// <summary>
    /// Resyncs the RPC selection table with the local content library. Run through an external
    /// event, so it works in Revit's API context.
    /// </summary>
    internal class UpdateRenderAppearenceCommand : IExternalEventHandler
    {
        public void Execute(UIApplication app)
        {
            log.Info("Resyncing RPC content with the selection table.");

            FamilyUtility.ResyncSelectionTable();
        }

        public string GetName()
        {
            return "Update Render Appearence";
        }

        private static readonly ILog log = LogManager.GetLogger("ArchVision");
    }
}
