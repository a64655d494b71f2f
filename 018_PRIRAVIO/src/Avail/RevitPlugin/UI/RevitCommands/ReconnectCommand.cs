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
    /// The ribbon's "Reconnect" button: rebuilds the named-pipe client (the plug-in service
    /// listens for RestartAvailConnection), launching the desktop app first when it is not running.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class ReconnectCommand : IExternalCommand
    {
        private static readonly ILog LOG = LogManager.GetLogger("Avail.RevitPlugin");

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            try
            {
                var isLaunched = AvailDesktop.IsAvailDesktopRunning() || AvailDesktop.LaunchAvailDesktop("-login") != null;
                LOG.Info($"Reconnecting to AVAIL Desktop - running: {isLaunched}");
                EventAggregator.GetEvent<Events.AvailEvents.RestartAvailConnection>().Publish(isLaunched);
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
