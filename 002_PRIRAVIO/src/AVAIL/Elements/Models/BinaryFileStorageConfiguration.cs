using Environment = AVAIL.Infrastructure.Utility.Environment;

namespace AVAIL.Elements.Models
{
    /// <summary>
    /// Where and how BinaryFileStorage keeps its files. The plug-in and the desktop app must use the
    /// same BasePath, since one writes the files the other watches.
    /// </summary>
    public class BinaryFileStorageConfiguration
    {
        /// <summary>
        /// Files under the user's AVAIL data folder, at most 10 per project folder, change notices
        /// after 500 ms of quiet. Each call returns a new instance.
        /// </summary>
        public static BinaryFileStorageConfiguration Default => new BinaryFileStorageConfiguration
        {
            BasePath = Environment.AvailAppData("Elements"),
            Capacty = 10,
            NotificationTime = 500
        };

        /// <summary>
        /// Root folder; files go to BasePath\version\projectId.
        /// </summary>
        public string BasePath { get; set; }

        /// <summary>
        /// Number of files a project folder keeps; saving into a full folder deletes its oldest file.
        /// </summary>
        public int Capacty { get; set; }

        /// <summary>
        /// Quiet time in milliseconds before a changed file is reported.
        /// </summary>
        public int NotificationTime { get; set; }
    }
}
