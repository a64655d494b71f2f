// Plain stand-in for the Windows shell code pack: a file as the shell sees it, with its thumbnail.
namespace Microsoft.WindowsAPICodePack.Shell
{
    public class ShellFile
    {
        private ShellFile(string path)
        {
            Path = path;
            Thumbnail = new ShellThumbnail(path);
        }

        public string Path { get; }

        public ShellThumbnail Thumbnail { get; }

        public static ShellFile FromFilePath(string path)
        {
            return new ShellFile(path);
        }
    }
}
