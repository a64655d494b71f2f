using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Avail.Plugin;
using Avail.Tests.WebApi;
using AVAIL.Infrastructure.Events;
using AVAIL.Infrastructure.Interfaces;
using Hydrogen.Net.Core.Events;
using Hydrogen.Net.Core.Models;
using Hydrogen.Net.Services;
using Xunit;

namespace Avail.Tests.ServicesContent
{
    /// <summary>
    /// Downloading content through the real DownloadService: the file lands in the channel's
    /// download folder, the web API learns the new location, and the add-in registered for the
    /// file type gets the file.
    /// </summary>
    [Collection(WebApiCollection.Name)]
    public class DownloadServiceTests
    {
        private readonly WebApiFixture mApi;

        public DownloadServiceTests(WebApiFixture api)
        {
            mApi = api;
        }

        private sealed class RecordingDownloadHandler : IDownloadHandler
        {
            public List<string> Files { get; } = new List<string>();

            public string Publisher => "Tests";

            public void OnDownloadComplete(string path)
            {
                Files.Add(path);
            }
        }

        private sealed class DownloadRequest : IDownloadContentRequest
        {
            public IContent Content { get; set; }
            public IChannel TargetChannel { get; set; }
            public object State { get; set; }
            public string RequestId { get; set; }
        }

        [Fact]
        public async Task DownloadLandsInTheFolderAndReachesTheAddin()
        {
            var root = Path.Combine(Path.GetTempPath(), "avail-download-" + Guid.NewGuid().ToString("N"));
            var source = Path.Combine(root, "library", "Door.rfa");
            Directory.CreateDirectory(Path.GetDirectoryName(source));
            File.WriteAllBytes(source, Enumerable.Range(0, 200000).Select(i => (byte)i).ToArray());

            var finished = new List<ContentEvents.DownloadFinishedEventArgs>();
            Action<ContentEvents.DownloadFinishedEventArgs> onFinished = finished.Add;
            EventAggregator.GetEvent<ContentEvents.DownloadFinished>().Subscribe(onFinished);
            try
            {
                var user = await SignedInUser.SignInAsync(mApi, "download@example.com");
                var channel = await user.CreateChannelAsync("Doors");
                channel.DownloadLocation = Path.Combine(root, "downloads");
                var content = await new ContentService(user.LoginService).GetAsync(await user.AddContentAsync(channel, "Door", source));

                var addins = new AddinService();
                var handler = new RecordingDownloadHandler();
                addins.Register(handler, "rfa");
                var downloads = new DownloadService(user.LoginService, addins);

                var result = await downloads.DownloadContent(new DownloadRequest { Content = content, TargetChannel = channel, State = "state" });

                Assert.True(result.IsSuccess, result.Error?.ToString());
                var file = Path.Combine(root, "downloads", "Door.rfa");
                Assert.Equal(File.ReadAllBytes(source), File.ReadAllBytes(file));
                Assert.Equal(new[] { file }, handler.Files);
                Assert.Equal("state", result.Value.State);
                Assert.Contains(result.Value.Content.Locations, l => l.Value == file);

                var done = finished.Single(f => f.RequestId == content.Id.ToString());
                Assert.Equal(ContentEvents.DownloadStatus.Complete, done.Status);
                Assert.Equal(file, done.File);

                // The content as found again (without the new location) gets its local copy back.
                var again = await new ContentService(user.LoginService).GetAsync(content.Id);
                again.Locations.Clear();
                Assert.Contains(downloads.GetContentFromCache(again).Locations, l => l.Value == file);

                // A channel without a download folder: the download fails and says so.
                channel.DownloadLocation = null;
                var failed = await downloads.DownloadContent(new DownloadRequest { Content = content, TargetChannel = channel });
                Assert.False(failed.IsSuccess);
                Assert.Equal(ContentEvents.DownloadStatus.Failed, finished.Last().Status);
            }
            finally
            {
                EventAggregator.GetEvent<ContentEvents.DownloadFinished>().Unsubscribe(onFinished);
                Directory.Delete(root, true);
            }
        }
    }
}
