using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Avail.Tests.WebApi;
using AVAIL.Infrastructure;
using AVAIL.Infrastructure.Events;
using AVAIL.Infrastructure.Interfaces;
using Hydrogen.Net.Core.Events;
using Hydrogen.Net.Core.Models;
using Hydrogen.Net.Services;
using Xunit;

namespace Avail.Tests.ServicesContent
{
    /// <summary>
    /// Indexing a local folder into a channel through the real IndexContentService and
    /// ChannelService, and the dynamic paths the index wizard reads (DynamicPathService).
    /// </summary>
    [Collection(WebApiCollection.Name)]
    public class IndexContentServiceTests
    {
        private readonly WebApiFixture mApi;

        public IndexContentServiceTests(WebApiFixture api)
        {
            mApi = api;
        }

        [Fact]
        public async Task FolderIsIndexedWithTagsFiltersAndExclusions()
        {
            var root = Path.Combine(Path.GetTempPath(), "avail-index-" + Guid.NewGuid().ToString("N"), "Library");
            foreach (var file in new[] { "Doors/Door A.rfa", "Doors/Door B.rfa", "Doors/old/Door C.rfa", "Windows/Window.rfa", "readme.txt" })
            {
                var path = Path.Combine(root, file);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, file);
            }

            var complete = new TaskCompletionSource<ChannelEvents.ChannelIndexingCompleteAlertArgs>();
            var alerts = new List<ChannelEvents.ChannelIndexingAlertArgs>();
            Action<ChannelEvents.ChannelIndexingCompleteAlertArgs> onComplete = args => complete.TrySetResult(args);
            Action<ChannelEvents.ChannelIndexingAlertArgs> onAlert = alerts.Add;
            EventAggregator.GetEvent<ChannelEvents.ChannelIndexingCompleteAlert>().Subscribe(onComplete);
            EventAggregator.GetEvent<ChannelEvents.ChannelIndexingAlert>().Subscribe(onAlert);
            try
            {
                var user = await SignedInUser.SignInAsync(mApi, "index@example.com");
                var channel = await user.CreateChannelAsync("Openings library");
                var indexing = new IndexContentService(user.Channels, null, new AddinService());

                Assert.Equal(new Dictionary<string, int> { { "rfa", 4 }, { "txt", 1 } }, indexing.GetFileTypes(new List<string> { root }));

                var oldFolders = new ContentFilterGroup { Type = FilterType.Exclude };
                oldFolders.Filters.Add(new IndexFilter { Type = FilterType.Exclude, AppliesTo = FilterAppliesTo.Directories, Function = FilterFunction.ExactlyMatching, Parameter = "old" });
                var job = new IndexJob
                {
                    ID = Guid.NewGuid(),
                    SourceToScan = new List<string> { root },
                    DestinationChannel = new IndexChannel { Id = channel.Id, Name = channel.Name },
                    ContentThreshold = 2
                };
                job.ExtensionExclusions.Add("txt");
                job.ExclusionFilterGroups.Add(oldFolders);
                job.GlobalTags.Add("Project", new List<string> { "Tower" });

                indexing.ProcessIndexJob(job);

                Assert.Same(complete.Task, await Task.WhenAny(complete.Task, Task.Delay(20000)));
                Assert.Equal(channel.Id, complete.Task.Result.Channel.Id);
                Assert.Equal(new[] { 2, 1 }, alerts.Select(a => a.Content.Count()));

                var tags = await new ParameterService(user.LoginService).GetParametersAsync(channel);
                Assert.Contains(tags, t => t.Key == "Project" && t.Value == "Tower" && t.Count == 3);
                Assert.Contains(tags, t => t.Key == IndexContentService.FILE_EXTENSION_TAG && t.Value == "rfa" && t.Count == 3);
                Assert.Contains(tags, t => t.Key == IndexContentService.FOLDER_TAG && t.Value == "Doors" && t.Count == 2);
                Assert.Contains(tags, t => t.Key == IndexContentService.FOLDER_TAG && t.Value == "Library" && t.Count == 3);
                Assert.DoesNotContain(tags, t => t.Value == "old" || t.Value == "txt");
            }
            finally
            {
                EventAggregator.GetEvent<ChannelEvents.ChannelIndexingCompleteAlert>().Unsubscribe(onComplete);
                EventAggregator.GetEvent<ChannelEvents.ChannelIndexingAlert>().Unsubscribe(onAlert);
                Directory.Delete(Path.GetDirectoryName(root), true);
            }
        }

        [Fact]
        public async Task DynamicPathsAreStoredAndRead()
        {
            var user = await SignedInUser.SignInAsync(mApi, "dynamicpaths@example.com");
            var paths = new DynamicPathService(user.LoginService);
            var path = new DynamicPath { Id = Guid.NewGuid(), Vendor = "Vendor", Type = "Families", Path = "/srv/vendor/families" };

            await paths.AddDynamicPathsAsync(new List<IDynamicPath> { path });

            var stored = Assert.Single(await paths.GetDynamicPathsAsync(), p => p.Vendor == "Vendor");
            Assert.Equal("/srv/vendor/families", stored.Path);
            Assert.NotNull(await paths.GetDynamicPathConfigAsync());
        }
    }
}
