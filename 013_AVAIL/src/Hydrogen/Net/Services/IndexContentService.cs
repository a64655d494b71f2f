using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using AVAIL.Infrastructure;
using AVAIL.Infrastructure.Events;
using AVAIL.Infrastructure.Interfaces;
using Hydrogen.Net.Core.Events;
using Hydrogen.Net.Core.Extensions;
using Hydrogen.Net.Core.Models;

namespace Hydrogen.Net.Services
{
    /// <summary>
    /// Indexes local folders, files and web addresses into a channel: every file found (less the
    /// excluded extensions and what the filter groups leave out) becomes a content item located
    /// at its path, carrying the job's global tags, its extension and, when asked, the names of
    /// the folders it sits in. The items are added to the destination channel in batches of the
    /// job's threshold; each batch is announced with ChannelIndexingAlert and the end with
    /// ChannelIndexingCompleteAlert.
    /// </summary>
    public class IndexContentService : AServiceBase, IIndexContentService
    {
        public const string FILE_EXTENSION_TAG = "File Extension";
        public const string FOLDER_TAG = "Folder";
        public const string URL_FILE_TYPE = "url";

        public IAnalyticsService AnalyticsService { get; set; }

        public IChannelService ChannelService { get; set; }

        public ISynchronizationService SynchronizationService { get; set; }

        public IAddinService AddinService { get; set; }

        public IndexContentService(IChannelService channelService, IAnalyticsService analyticsService, IAddinService addinService)
        {
            ChannelService = channelService;
            AnalyticsService = analyticsService;
            AddinService = addinService;
        }

        /// <summary>
        /// Returns at once; the job runs on the thread pool, and a failure is logged. The job's
        /// filter groups are read before this returns, since the caller resets them afterwards.
        /// </summary>
        public void ProcessIndexJob(IIndexJob job)
        {
            var inclusions = job.InclusionFilterGroups.Where(g => !g.IsEmpty).Select(FilterGroup.From).ToList();
            var exclusions = job.ExclusionFilterGroups.Where(g => !g.IsEmpty).Select(FilterGroup.From).ToList();
            var sources = job.SourceToScan.ToList();

            StartNewNoDB(async () =>
            {
                try
                {
                    await RunIndexJobAsync(job, sources, inclusions, exclusions).ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    LOG.Error($"Index job {job.ID} failed", ex);
                }
            });
        }

        /// <summary>
        /// Counts the files found under the items by extension (lower case, without the dot); a
        /// web address counts as "url".
        /// </summary>
        public Dictionary<string, int> GetFileTypes(List<string> itemsToScan)
        {
            var fileTypes = new Dictionary<string, int>();
            foreach (var item in Scan(itemsToScan))
            {
                var fileType = FileType(item.Path);
                fileTypes.TryGetValue(fileType, out var count);
                fileTypes[fileType] = count + 1;
            }
            return fileTypes;
        }

        private async Task RunIndexJobAsync(IIndexJob job, List<string> sources, List<FilterGroup> inclusions, List<FilterGroup> exclusions)
        {
            var channel = await ChannelService.GetChannelAsync(job.DestinationChannel.Id).ConfigureAwait(false);
            var exclusionsByType = new HashSet<string>(job.ExtensionExclusions.Select(e => e.TrimStart('.')), StringComparer.OrdinalIgnoreCase);
            var batchSize = job.ContentThreshold > 0 ? job.ContentThreshold : int.MaxValue;
            var batch = new List<IIndexContent>();
            var count = 0;

            LOG.InfoFormat("Index job {0} into channel {1} started", job.ID, job.DestinationChannel.Name);
            foreach (var item in Scan(sources))
            {
                if (exclusionsByType.Contains(FileType(item.Path)))
                    continue;
                if (inclusions.Count > 0 && !FilterGroup.Matches(inclusions, item))
                    continue;
                if (exclusions.Count > 0 && FilterGroup.Matches(exclusions, item))
                    continue;

                batch.Add(CreateContent(job, item));
                if (batch.Count >= batchSize)
                {
                    count += await AddBatchAsync(job, channel, batch).ConfigureAwait(false);
                    batch = new List<IIndexContent>();
                }
            }
            if (batch.Count > 0)
            {
                count += await AddBatchAsync(job, channel, batch).ConfigureAwait(false);
            }

            LOG.InfoFormat("Index job {0} added {1} items to channel {2}", job.ID, count, job.DestinationChannel.Name);
            EventAggregator.GetEvent<ChannelEvents.ChannelIndexingCompleteAlert>().Publish(new ChannelEvents.ChannelIndexingCompleteAlertArgs { Channel = channel });
        }

        /// <summary>
        /// A batch the web API refuses is logged and left out of the count.
        /// </summary>
        private async Task<int> AddBatchAsync(IIndexJob job, IChannel channel, List<IIndexContent> batch)
        {
            if (!await ChannelService.AddContentAsync(job.DestinationChannel, batch.ToArray()).ConfigureAwait(false))
            {
                LOG.ErrorFormat("Index job {0}: {1} items were not added to channel {2}", job.ID, batch.Count, job.DestinationChannel.Name);
                return 0;
            }

            EventAggregator.GetEvent<ChannelEvents.ChannelIndexingAlert>().Publish(new ChannelEvents.ChannelIndexingAlertArgs { Channel = channel, Content = batch });
            return batch.Count;
        }

        private static IIndexContent CreateContent(IIndexJob job, ScanItem item)
        {
            var content = new IndexContent
            {
                Title = item.IsUrl ? item.Path : Path.GetFileNameWithoutExtension(item.Path),
                DateCreated = item.IsUrl ? DateTime.UtcNow : File.GetCreationTimeUtc(item.Path),
                DateModified = item.IsUrl ? DateTime.UtcNow : File.GetLastWriteTimeUtc(item.Path),
                SHA256Hash = item.IsUrl ? Hash(System.Text.Encoding.UTF8.GetBytes(item.Path)) : HashFile(item.Path),
                AccountId = ApplicationContext.LocalCredentials?.AccountId ?? Guid.Empty
            };
            content.DisplayTitle = content.Title;
            content.Locations.Add(new IndexLocation { Value = item.Path });
            content.ChannelsToAdd.Add(job.DestinationChannel);

            foreach (var tag in job.GlobalTags)
            {
                foreach (var value in tag.Value)
                {
                    content.TagsToAdd.Add(new IndexTag { Key = tag.Key, Value = value });
                }
            }

            var fileType = FileType(item.Path);
            if (!string.IsNullOrEmpty(fileType))
            {
                content.TagsToAdd.Add(new IndexTag { Key = FILE_EXTENSION_TAG, Value = fileType });
            }

            if (job.CanImportFolderTags)
            {
                foreach (var folder in item.Folders)
                {
                    content.TagsToAdd.Add(new IndexTag { Key = FOLDER_TAG, Value = folder });
                }
            }

            return content;
        }

        /// <summary>
        /// Files of the folders (with their subfolders), the files and the web addresses given.
        /// An item that is none of these is logged and skipped.
        /// </summary>
        private static IEnumerable<ScanItem> Scan(IEnumerable<string> items)
        {
            foreach (var item in items)
            {
                if (item.IsValidUrl())
                {
                    yield return new ScanItem(item, null, true);
                }
                else if (Directory.Exists(item))
                {
                    foreach (var file in Directory.EnumerateFiles(item, "*", SearchOption.AllDirectories))
                    {
                        yield return new ScanItem(file, item, false);
                    }
                }
                else if (File.Exists(item))
                {
                    yield return new ScanItem(item, Path.GetDirectoryName(item), false);
                }
                else
                {
                    LOG.WarnFormat("Nothing to index at {0}", item);
                }
            }
        }

        private static string FileType(string path)
        {
            return path.IsValidUrl() ? URL_FILE_TYPE : Path.GetExtension(path).TrimStart('.').ToLowerInvariant();
        }

        private static string HashFile(string path)
        {
            using (var stream = File.OpenRead(path))
            using (var sha = SHA256.Create())
            {
                return ToHex(sha.ComputeHash(stream));
            }
        }

        private static string Hash(byte[] bytes)
        {
            using (var sha = SHA256.Create())
            {
                return ToHex(sha.ComputeHash(bytes));
            }
        }

        private static string ToHex(byte[] hash)
        {
            return BitConverter.ToString(hash).Replace("-", string.Empty);
        }

        /// <summary>
        /// A file found by a scan, with the folder it was found under.
        /// </summary>
        private class ScanItem
        {
            public ScanItem(string path, string root, bool isUrl)
            {
                Path = path;
                IsUrl = isUrl;
                Folders = new List<string>();
                if (!isUrl)
                {
                    // The folders from the scanned one down to the file's own, by name.
                    var folder = System.IO.Path.GetDirectoryName(path);
                    var top = System.IO.Path.GetDirectoryName(root.TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar));
                    while (!string.IsNullOrEmpty(folder) && !string.Equals(folder, top, StringComparison.OrdinalIgnoreCase))
                    {
                        Folders.Insert(0, System.IO.Path.GetFileName(folder));
                        folder = System.IO.Path.GetDirectoryName(folder);
                    }
                }
            }

            public string Path { get; }

            public bool IsUrl { get; }

            public List<string> Folders { get; }

            public long Length => IsUrl ? 0 : new FileInfo(Path).Length;
        }

        /// <summary>
        /// A filter group as read when the job was handed over. Filters of a group are joined by
        /// their own association (And, Or) left to right, and groups the same way by theirs.
        /// </summary>
        private class FilterGroup
        {
            public FilterAssociation Association { get; private set; }

            public List<IIndexFilter> Filters { get; private set; }

            public static FilterGroup From(IContentFilterGroup group)
            {
                return new FilterGroup
                {
                    Association = group.PreviousGroupAssociation,
                    Filters = group.Filters.Select(f => (IIndexFilter)new IndexFilter(f)).ToList()
                };
            }

            public static bool Matches(List<FilterGroup> groups, ScanItem item)
            {
                var result = groups[0].Matches(item);
                foreach (var group in groups.Skip(1))
                {
                    result = group.Association == FilterAssociation.Or ? result || group.Matches(item) : result && group.Matches(item);
                }
                return result;
            }

            private bool Matches(ScanItem item)
            {
                var result = Matches(Filters[0], item);
                foreach (var filter in Filters.Skip(1))
                {
                    result = filter.PreviousAssociation == FilterAssociation.Or ? result || Matches(filter, item) : result && Matches(filter, item);
                }
                return result;
            }

            /// <summary>
            /// A file filter tests the file name; a folder filter tests the name of each folder
            /// between the scanned folder and the file, and matches when one of them does.
            /// </summary>
            private static bool Matches(IIndexFilter filter, ScanItem item)
            {
                if (filter.AppliesTo == FilterAppliesTo.Directories)
                {
                    return item.Folders.Any(folder => Matches(filter, folder, item));
                }
                return Matches(filter, item.IsUrl ? item.Path : Path.GetFileName(item.Path), item);
            }

            private static bool Matches(IIndexFilter filter, string name, ScanItem item)
            {
                var parameter = filter.Parameter ?? string.Empty;
                switch (filter.Function)
                {
                    case FilterFunction.Containing:
                        return name.IndexOf(parameter, StringComparison.OrdinalIgnoreCase) >= 0;
                    case FilterFunction.EndsWith:
                        return name.EndsWith(parameter, StringComparison.OrdinalIgnoreCase);
                    case FilterFunction.BeginsWith:
                        return name.StartsWith(parameter, StringComparison.OrdinalIgnoreCase);
                    case FilterFunction.RegularExpression:
                        return Regex.IsMatch(name, parameter, RegexOptions.IgnoreCase);
                    case FilterFunction.ExactlyMatching:
                        return string.Equals(name, parameter, StringComparison.OrdinalIgnoreCase);
                    case FilterFunction.FileType:
                        return string.Equals(FileType(item.Path), parameter.TrimStart('.'), StringComparison.OrdinalIgnoreCase);
                    case FilterFunction.FileSize:
                        // The size is given in bytes; files of at least that size match.
                        return long.TryParse(parameter, out var size) && item.Length >= size;
                    default:
                        return false;
                }
            }
        }
    }
}
