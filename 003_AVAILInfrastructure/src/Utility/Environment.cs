using System.IO;
using System.Linq;

namespace AVAIL.Infrastructure.Utility
{
    public static class Environment
    {
        private const string FolderName = "AVAIL";

        public static string AvailAppData(params string[] parts)
        {
            return Combine(System.Environment.SpecialFolder.ApplicationData, parts);
        }

        public static string CommonDataAvail(params string[] parts)
        {
            return Combine(System.Environment.SpecialFolder.CommonApplicationData, parts);
        }

        private static string Combine(System.Environment.SpecialFolder folder, string[] parts)
        {
            var root = new[] { System.Environment.GetFolderPath(folder), FolderName };
            return Path.Combine(root.Concat(parts).ToArray());
        }
    }
}
