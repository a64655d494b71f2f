using System;
using System.IO;
using System.Linq;
using Avail.RevitPlugin.UI.DataAccess;
using Avail.RevitPlugin.UI.Helpers;
using Avail.RevitPlugin.UI.Services;
using Hydrogen.Net.Core.Events;
using Hydrogen.Net.Core.Models.Analytics;
using Xunit;

namespace Avail.Tests.Plugin
{
    /// <summary>
    /// AddPriravioUI is not run here: it names the presenters, whose views are WPF types.
    /// </summary>
    [Collection(ServicesAuth.AnalyticsLogCollection.Name)]
    public class PluginServicesTests
    {
        [Fact]
        public void PluginAnalyticsMarksActivitiesWithTheHostVersion()
        {
            var analytics = new PluginAnalyticsService { VersionYear = "2025" };
            analytics.ManualInit("tracking", Guid.NewGuid());
            Assert.True(analytics.IsAvailInitialized);

            var activity = new PluginEventActivity("Drag", "Families", "Door", 1) { SourceMode = "Navigation Mode" };
            analytics.PluginTrack(activity, true);
            Assert.Equal("AVAIL for Revit 2025", activity.SourceApplication);

            analytics.OnShutdown(new ApplicationExitingEventArgs());
            Assert.False(analytics.IsAvailInitialized);
        }

        [Fact]
        public void RecentViewsKeepTheLastTenPerProjectNewestFirstAcrossSessions()
        {
            // RevitApp's static state names the plug-in's view models, whose WPF fields Mono loads
            // or not depending on what ran before: a fresh domain gives every run the same start.
            var domain = ConfiguredDomain.Create("recent-views");
            try
            {
                var recentViews = domain.CreateInstance<RecentViews>();
                var views = recentViews.Record();

                Assert.Equal(10, views.Length);
                Assert.Equal("view-5", views[0]);
                Assert.Equal("view-11", views[1]);
                Assert.DoesNotContain("view-0", views);
                Assert.Empty(recentViews.Read(Guid.NewGuid().ToString()));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        [Fact]
        public void RecentViewsDropTheLeastRecentlyUsedProjectWhenFull()
        {
            var domain = ConfiguredDomain.Create("recent-views-full");
            try
            {
                var kept = domain.CreateInstance<RecentViews>().RecordManyProjects();

                // The first project was used again just before the 26th came in, so the second goes.
                Assert.Equal(new[] { true, false }, kept);
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        public class RecentViews : MarshalByRefObject
        {
            /// <summary>
            /// Records twelve views and one again in one session, and reads them back in another.
            /// </summary>
            public string[] Record()
            {
                RevitApp.RevitVersion = 9000 + new Random().Next(999);
                var project = Guid.NewGuid().ToString();
                var manager = new RecentViewsManager();
                for (var i = 0; i < 12; i++)
                {
                    manager.UpdateRecentView(project, "view-" + i);
                }

                manager.UpdateRecentView(project, "view-5");

                var views = Read(project);
                Directory.Delete(AVAIL.Infrastructure.Utility.Environment.AvailAppData("AVAIL.Revit", RevitApp.RevitVersion.ToString()), true);
                return views;
            }

            /// <summary>
            /// Fills 25 projects, uses the first again, then adds a 26th; tells whether the first
            /// and the second project are still kept.
            /// </summary>
            public bool[] RecordManyProjects()
            {
                RevitApp.RevitVersion = 9000 + new Random().Next(999);
                var manager = new RecentViewsManager();
                var projects = Enumerable.Range(0, 26).Select(x => Guid.NewGuid().ToString()).ToList();
                for (var i = 0; i < 25; i++)
                {
                    manager.UpdateRecentView(projects[i], "old-view");
                    System.Threading.Thread.Sleep(2);
                }

                manager.UpdateRecentView(projects[0], "new-view");
                manager.UpdateRecentView(projects[25], "view");

                var kept = new[] { manager.GetRecentViews(projects[0]).Any(), manager.GetRecentViews(projects[1]).Any() };
                Directory.Delete(AVAIL.Infrastructure.Utility.Environment.AvailAppData("AVAIL.Revit", RevitApp.RevitVersion.ToString()), true);
                return kept;
            }

            public string[] Read(string project)
            {
                return new RecentViewsManager().GetRecentViews(project).Select(x => x.UniqueId).ToArray();
            }
        }
    }
}
