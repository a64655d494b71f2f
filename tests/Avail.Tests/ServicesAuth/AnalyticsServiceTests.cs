using System;
using System.Linq;
using Common.Logging;
using Common.Logging.Simple;
using Hydrogen.Net.Core.Models.Analytics;
using Hydrogen.Net.Services;
using Xunit;

namespace Avail.Tests.ServicesAuth
{
    public class AnalyticsServiceTests
    {
        /// <summary>
        /// The service's logger is bound to the adapter in place when the service is first used,
        /// so one capturing adapter serves every test here.
        /// </summary>
        private static readonly CapturingLoggerFactoryAdapter CAPTURE = Capture();

        [Fact]
        public void ActivityIsWrittenToTheAnalyticsLog()
        {
            var service = new AnalyticsService();
            var userId = Guid.NewGuid();
            service.ManualInit("tracking", userId);

            service.Track(new AvailEventActivity("Open Content", "Channel", "Doors"));
            service.Track(new AvailEventActivity("Start", "Application", "Start"));

            var lines = Lines();
            Assert.Contains(lines, l => l.StartsWith("User activity: Channel/Open Content/Doors/1") && l.Contains(userId.ToString()));
            Assert.Contains(lines, l => l.StartsWith("Application activity: Application/Start/Start/1"));
        }

        [Fact]
        public void NothingIsRecordedAfterShutdown()
        {
            var service = new AnalyticsService();
            service.ManualInit("tracking", Guid.NewGuid());
            service.OnShutdown(new Hydrogen.Net.Core.Events.ApplicationExitingEventArgs());

            service.Track(new AvailEventActivity("Open Content", "Channel", "Windows after shutdown"));

            Assert.False(service.IsAvailInitialized);
            Assert.DoesNotContain(Lines(), l => l.Contains("Windows after shutdown"));
        }

        private static string[] Lines()
        {
            lock (CAPTURE)
            {
                return CAPTURE.LoggerEvents
                    .Where(e => e.Source.Name == "Hydrogen.Net.Analytics" && e.Level == LogLevel.Info)
                    .Select(e => e.RenderedMessage)
                    .ToArray();
            }
        }

        private static CapturingLoggerFactoryAdapter Capture()
        {
            var adapter = new CapturingLoggerFactoryAdapter();
            LogManager.Adapter = adapter;
            return adapter;
        }
    }
}
