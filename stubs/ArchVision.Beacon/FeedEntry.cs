// Plain stand-in for the update-check service: one entry of the update feed (a JSON array of these).
using Newtonsoft.Json;

namespace ArchVision.Beacon
{
    /// <summary>
    /// An update the feed offers for one product id and architecture:
    /// { "GUID": "...", "Architecture": "64", "Version": "2.1.0.5", "ProjectId": 7,
    ///   "Project": { "Name": "..." }, "Install": { "Filename": "...", "DownloadUrl": "..." } }
    /// </summary>
    internal class FeedEntry
    {
        public string GUID { get; set; }

        public string Architecture { get; set; }

        [JsonConverter(typeof(VersionConverter))]
        public Version Version { get; set; }

        public int ProjectId { get; set; }

        public Project Project { get; set; }

        public Install Install { get; set; }

        public UpdateInfo ToUpdateInfo()
        {
            return new UpdateInfo { Project = Project, ProjectId = ProjectId, Install = Install, Ver = Version };
        }
    }
}
