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
    /// Context menu "Launch AVAIL": brings up the desktop app, starting it when needed. Offered
    /// only when the desktop app is installed.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class ShowAvailDesktop : IExternalCommand, IExternalCommandAvailability
    {
        private static readonly ILog LOG = LogManager.GetLogger("Avail.RevitPlugin");

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            try
            {
                var wasRunning = AvailDesktop.IsAvailDesktopRunning();
                var process = AvailDesktop.LaunchAvailDesktop();
                if (process != null && !wasRunning)
                {
                    EventAggregator.GetEvent<Events.AvailEvents.RestartAvailConnection>().Publish(true);
                }

                return process != null ? Result.Succeeded : Result.Failed;
            }
            catch (Exception e)
            {
                LOG.Error(e);
                return Result.Failed;
            }
        }

        public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            return AvailDesktop.IsAvailDesktopInstalled();
        }
    }
}
