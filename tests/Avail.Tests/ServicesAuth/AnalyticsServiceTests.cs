using System;
using System.Linq;
using Common.Logging;
using Common.Logging.Simple;
using Hydrogen.Net.Core.Models.Analytics;
using Hydrogen.Net.Services;
using Xunit;

namespace Avail.Tests.ServicesAuth
{
    /// <summary>
    /// The analytics logger is bound to the adapter in place when an analytics service is first
    /// used, so every test that makes one runs in this collection, after its fixture has put one
    /// capturing adapter in place. That adapter's logger table is not thread-safe, so the
    /// collection runs alone.
    /// </summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class AnalyticsLogCollection : ICollectionFixture<AnalyticsLog>
    {
        public const string Name = "Analytics log";
    }

    public class AnalyticsLog
    {
        public AnalyticsLog()
        {
            LogManager.Adapter = Capture;
        }

        public CapturingLoggerFactoryAdapter Capture { get; } = new CapturingLoggerFactoryAdapter();
    }

    [Collection(AnalyticsLogCollection.Name)]
    public class AnalyticsServiceTests
    {
        private readonly CapturingLoggerFactoryAdapter mCapture;

        public AnalyticsServiceTests(AnalyticsLog log)
        {
            mCapture = log.Capture;
        }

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

        private string[] Lines()
        {
            lock (mCapture)
            {
                return mCapture.LoggerEvents
                    .Where(e => e.Source.Name == "Hydrogen.Net.Analytics" && e.Level == LogLevel.Info)
                    .Select(e => e.RenderedMessage)
                    .ToArray();
            }
        }
    }
}
