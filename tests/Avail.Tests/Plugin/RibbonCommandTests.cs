using AVAIL.Infrastructure.Events;
using Avail.RevitPlugin.UI.Events.AvailEvents;
using Avail.RevitPlugin.UI.RevitCommands;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Xunit;

namespace Avail.Tests.Plugin
{
    /// <summary>
    /// The ribbon's reconnect button. (The show/hide button needs the registered dock pane, whose
    /// provider data holds a WPF element, so it is not run here.)
    /// </summary>
    public class RibbonCommandTests
    {
        [Fact]
        public void ReconnectRestartsThePipeConnection()
        {
            bool? restarted = null;
            var token = EventAggregator.GetEvent<RestartAvailConnection>().Subscribe(isLaunched => restarted = isLaunched);
            try
            {
                var message = string.Empty;
                var uiApplication = new UIApplication(new Autodesk.Revit.ApplicationServices.Application());
                Assert.Equal(Result.Succeeded, new ReconnectCommand().Execute(new ExternalCommandData(uiApplication), ref message, new ElementSet()));
            }
            finally
            {
                EventAggregator.GetEvent<RestartAvailConnection>().Unsubscribe(token);
            }

            // The desktop app is not installed here, so the restart is told it was not launched.
            Assert.False(restarted);
        }
    }
}
