namespace AVAIL.Infrastructure.Interfaces
{
    /// <summary>
    /// Answers questions about the user's local set-up, such as whether a content location can be
    /// reached from this machine.
    /// </summary>
    public interface ISettingsService
    {
        /// <summary>
        /// True when the path names a file-system location that cannot be reached from this
        /// machine. A null or empty path is not judged here.
        /// </summary>
        bool IsBadPath(string path);
    }
}
