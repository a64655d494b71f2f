// Plain stand-in for the update-check service: one available update.
namespace ArchVision.Beacon
{
    public class UpdateInfo
    {
        public Project Project { get; set; }

        public int ProjectId { get; set; }

        public Install Install { get; set; }

        public Version Ver { get; set; }
    }

    public class Project
    {
        public string Name { get; set; }
    }

    public class Install
    {
        /// <summary>
        /// File name the installer is saved under.
        /// </summary>
        public string Filename { get; set; }

        public string DownloadUrl { get; set; }
    }
}
