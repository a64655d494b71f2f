// Plain stand-in for the update-check service: answers update queries from an update feed, a JSON file
// or http(s) URL named by the appSettings key BeaconUpdateFeed of the calling program's config.
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using Newtonsoft.Json;

namespace ArchVision.Beacon
{
    public class Service
    {
        public const string FeedSetting = "BeaconUpdateFeed";

        private readonly string mFeed;

        public Service()
        {
            mFeed = ConfigurationManager.AppSettings[FeedSetting];
        }

        /// <summary>
        /// Raised by CheckAvailableUpdates with the updates found.
        /// </summary>
        public event Action<UpdateInfo[]> HandleQueryResults;

        /// <summary>
        /// Reads the feed and answers, for each query, the feed's newest entry with the query's GUID and
        /// architecture whose version is newer than the query's. A feed that cannot be read answers none.
        /// </summary>
        public void CheckAvailableUpdates(UpdateQuery[] queries)
        {
            var entries = ReadFeed();
            var results = queries
                .Select(query => entries
                    .Where(e => string.Equals(e.GUID, query.GUID, StringComparison.OrdinalIgnoreCase)
                                && e.Architecture == query.Architecture
                                && e.Version.CompareTo(Version.Parse(query.Version)) > 0)
                    .OrderByDescending(e => e.Version)
                    .FirstOrDefault())
                .Where(e => e != null)
                .Select(e => e.ToUpdateInfo())
                .ToArray();
            HandleQueryResults?.Invoke(results);
        }

        private FeedEntry[] ReadFeed()
        {
            try
            {
                string json;
                if (mFeed.StartsWith("http://", StringComparison.OrdinalIgnoreCase)
                    || mFeed.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                {
                    using (var client = new WebClient())
                    {
                        json = client.DownloadString(mFeed);
                    }
                }
                else
                {
                    // A relative path is taken from the program's folder.
                    json = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, mFeed));
                }
                return JsonConvert.DeserializeObject<FeedEntry[]>(json) ?? new FeedEntry[0];
            }
            catch (Exception ex)
            {
                Trace.TraceError($"Update feed '{mFeed}' could not be read: {ex.Message}");
                return new FeedEntry[0];
            }
        }
    }
}
