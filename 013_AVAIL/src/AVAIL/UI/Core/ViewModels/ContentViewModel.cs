using System.IO;

namespace AVAIL.UI.Core.ViewModels
{
    public class ContentViewModel : ViewModelBase
    {
        /// <summary>
        /// True for a non-empty path of an existing file; never throws for a malformed path.
        /// </summary>
        public static bool FileExists(string path)
        {
            return File.Exists(path);
        }
    }
}
