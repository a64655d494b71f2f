using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using AVAIL.Infrastructure.Events;
using AVAIL.Infrastructure.Interfaces;
using Avail.WebAPI.SDK.Clients;
using Hydrogen.Net.Core.Events;
using Hydrogen.Net.Core.Models;
using Hydrogen.Net.Core.Models.Download;

namespace Hydrogen.Net.Services
{
    /// <summary>
    /// Downloads content to the download location of its channel: asks the web API for the
    /// download address, writes the file, tells the web API where it went, and hands the file to
    /// the add-in registered for its type. Start, progress and end are published as
    /// ContentEvents; the end is published for failed and cancelled downloads too.
    /// </summary>
    public class DownloadService : AServiceBase, IDownloadService
    {
        private const int BUFFER_SIZE = 81920;

        /// <summary>
        /// The download address is pre-signed, so the file is fetched without the API token.
        /// </summary>
        private static readonly HttpClient FileClient = new HttpClient { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

        private CancellationTokenSource _cancellation = new CancellationTokenSource();

        public IAddinService AddinService { get; }

        public DownloadService(ILoginService loginService, IAddinService addinService) : base(loginService)
        {
            AddinService = addinService;
        }

        /// <summary>
        /// Never throws: a failure (or cancellation) is the Result's error, and is published as a
        /// finished download with that error.
        /// </summary>
        public async Task<Result<IDownloadContentResult>> DownloadContent(IDownloadContentRequest request, CancellationToken ct = default)
        {
            var content = request.Content;
            var hostChannel = HostChannel(request);
            var folder = !string.IsNullOrEmpty(request.TargetChannel?.DownloadLocation) ? request.TargetChannel.DownloadLocation : hostChannel?.DownloadLocation;

            EventAggregator.GetEvent<ContentEvents.DownloadStart>().Publish(new ContentEvents.DownloadStartEventArgs(content, folder));
            try
            {
                using (var cancellation = CancellationTokenSource.CreateLinkedTokenSource(ct, _cancellation.Token))
                {
                    if (string.IsNullOrEmpty(folder))
                        throw new InvalidOperationException($"No download location is set for content {content.Id}.");

                    var uri = await Clients().Channels.GetDownloadUriAsync(hostChannel, content, cancellation.Token).ConfigureAwait(false);
                    var file = await DownloadFileAsync(new Uri(uri), folder, content, cancellation.Token).ConfigureAwait(false);

                    // The web API answers the content with the new location added.
                    var downloaded = await Clients().Content.ContentDownloadedAsync(hostChannel, content, file, cancellation.Token).ConfigureAwait(false) ?? content;
                    ContentCache.Put(downloaded, file);
                    AddinService?.DownloadFinished(downloaded, file);

                    LOG.InfoFormat("Downloaded content {0} to {1}", downloaded.Id, file);
                    EventAggregator.GetEvent<ContentEvents.DownloadFinished>().Publish(
                        new ContentEvents.DownloadFinishedEventArgs(downloaded, folder, request.TargetChannel) { File = file });

                    return new Result<IDownloadContentResult>(new DownloadContentResult(hostChannel, downloaded, request.TargetChannel, request.State));
                }
            }
            catch (Exception ex)
            {
                var cancelled = ex is OperationCanceledException;
                if (cancelled)
                    LOG.InfoFormat("Download of content {0} cancelled", content.Id);
                else
                    LOG.Error($"Download of content {content.Id} failed", ex);

                EventAggregator.GetEvent<ContentEvents.DownloadFinished>().Publish(
                    new ContentEvents.DownloadFinishedEventArgs(cancelled, cancelled ? null : ex, content, request.TargetChannel));
                return new Result<IDownloadContentResult>(ex);
            }
        }

        /// <summary>
        /// Adds the downloaded copy of the content (found by id, else by file hash) to its
        /// locations when that file is still on this machine. The same instance is returned.
        /// </summary>
        public IContent GetContentFromCache(IContent content)
        {
            var file = ContentCache.Find(content);
            if (file == null)
                return content;

            if (content.Locations == null)
                content.Locations = new List<ILocation>();
            if (!content.Locations.Any(l => string.Equals(l.Value, file, StringComparison.OrdinalIgnoreCase)))
                content.Locations.Add(new Location(content, file));

            return content;
        }

        /// <summary>
        /// Cancels every running download; later downloads run as usual.
        /// </summary>
        public void ResetTaskFactory()
        {
            var previous = Interlocked.Exchange(ref _cancellation, new CancellationTokenSource());
            previous.Cancel();
        }

        /// <summary>
        /// The channel the content is downloaded from: the target channel when the content is in
        /// it, else the first channel of the content, else the target channel.
        /// </summary>
        private static IChannel HostChannel(IDownloadContentRequest request)
        {
            var channels = request.Content.Channels ?? new List<IChannel>();
            return channels.FirstOrDefault(c => request.TargetChannel != null && c.Id == request.TargetChannel.Id)
                   ?? channels.FirstOrDefault()
                   ?? request.TargetChannel;
        }

        /// <summary>
        /// Writes the file into the folder under the name the server gives (else the name of the
        /// content's first location, else its title), replacing a file of that name.
        /// </summary>
        private async Task<string> DownloadFileAsync(Uri uri, string folder, IContent content, CancellationToken ct)
        {
            using (var response = await FileClient.GetAsync(uri, HttpCompletionOption.ResponseHeadersRead, ct).ConfigureAwait(false))
            {
                response.EnsureSuccessStatusCode();

                var name = response.Content.Headers.ContentDisposition?.FileNameStar ?? response.Content.Headers.ContentDisposition?.FileName;
                name = name?.Trim('"');
                if (string.IsNullOrEmpty(name))
                    name = Path.GetFileName(content.Locations?.FirstOrDefault()?.Value ?? string.Empty);
                if (string.IsNullOrEmpty(name))
                    name = content.Title;

                Directory.CreateDirectory(folder);
                var file = Path.Combine(folder, name);
                var total = response.Content.Headers.ContentLength ?? -1;

                using (var source = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                using (var target = new FileStream(file, FileMode.Create, FileAccess.Write, FileShare.None, BUFFER_SIZE, true))
                {
                    var buffer = new byte[BUFFER_SIZE];
                    long received = 0;
                    int read;
                    while ((read = await source.ReadAsync(buffer, 0, buffer.Length, ct).ConfigureAwait(false)) > 0)
                    {
                        await target.WriteAsync(buffer, 0, read, ct).ConfigureAwait(false);
                        received += read;
                        var percentage = total > 0 ? received * 100d / total : 0d;
                        EventAggregator.GetEvent<ContentEvents.DownloadProgressChanged>().Publish(
                            new ContentEvents.DownloadProgressChangeEventArgs(received, content, percentage, total, folder));
                    }
                }

                return file;
            }
        }

        /// <summary>
        /// What a finished download gives back to its caller.
        /// </summary>
        private class DownloadContentResult : IDownloadContentResult
        {
            public DownloadContentResult(IChannel hostChannel, IContent content, IChannel targetChannel, object state)
            {
                HostChannel = hostChannel;
                Content = content;
                TargetChannel = targetChannel;
                State = state;
            }

            public IChannel HostChannel { get; }

            public IContent Content { get; }

            public IChannel TargetChannel { get; }

            /// <summary>
            /// Downloads are authorized by their callers before they start; none is recorded here.
            /// </summary>
            public IAuthorizationResult AuthorizationResult => null;

            public object State { get; }
        }
    }

    /// <summary>
    /// The local copies of content on this machine for the running session, keyed by content id.
    /// Filled by finished downloads and by IContentService.UpdateAsync.
    /// </summary>
    internal static class ContentCache
    {
        private static readonly ConcurrentDictionary<Guid, ContentCacheItem> Items = new ConcurrentDictionary<Guid, ContentCacheItem>();

        public static void Put(IContent content, string path)
        {
            Items[content.Id] = new ContentCacheItem { Id = content.Id, Path = path, SHA256Hash = content.SHA256Hash };
        }

        /// <summary>
        /// The cached file of the content, found by id or else by file hash; an entry whose file
        /// is gone is dropped and gives null.
        /// </summary>
        public static string Find(IContent content)
        {
            if (!Items.TryGetValue(content.Id, out var item) && !string.IsNullOrEmpty(content.SHA256Hash))
            {
                item = Items.Values.FirstOrDefault(i => string.Equals(i.SHA256Hash, content.SHA256Hash, StringComparison.OrdinalIgnoreCase));
            }
            if (item == null)
                return null;

            if (!File.Exists(item.Path))
            {
                Items.TryRemove(item.Id, out _);
                return null;
            }
            return item.Path;
        }
    }
}
