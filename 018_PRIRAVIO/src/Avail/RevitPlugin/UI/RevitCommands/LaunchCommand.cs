using System;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using AVAIL.Infrastructure.Events;
using Avail.RevitPlugin.UI.Helpers;
using Common.Logging;

namespace Avail.RevitPlugin.UI.RevitCommands
{
    /// <summary>
    /// The ribbon's "Open Desktop" button: brings up the desktop app (starting it when it is not
    /// running) and restarts the pipe connection to it.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class LaunchCommand : IExternalCommand
    {
        private static readonly ILog LOG = LogManager.GetLogger("Avail.RevitPlugin");

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            try
            {
                var wasRunning = AvailDesktop.IsAvailDesktopRunning();
                var process = AvailDesktop.LaunchAvailDesktop();
                if (process == null)
                {
                    message = Constants.TOOLTIP_PRIRAVIO_NOT_INSTALLED;
                    return Result.Failed;
                }

                if (!wasRunning)
                {
                    EventAggregator.GetEvent<Events.AvailEvents.RestartAvailConnection>().Publish(true);
                }

                return Result.Succeeded;
            }
            catch (Exception e)
            {
                LOG.Error(e);
                message = e.Message;
                return Result.Failed;
            }
        }
    }
}
