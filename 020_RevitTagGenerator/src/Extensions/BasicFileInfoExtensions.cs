using RevitTagGenerator.Models;

namespace RevitTagGenerator.Extensions
{
    /// <summary>
    /// Allows <see cref="BasicFileInfo"/> to be extended without coupling the model to unrelated behaviors (like presentation).
    /// </summary>
    public static class BasicFileInfoExtensions
    {
        /// <summary>
        /// Enum's own ToString wins over this extension for version.ToString(). It has to be called
        /// as BasicFileInfoExtensions.ToString(version).
        /// </summary>
        public static string ToString(this RevitVersion version)
        {
            string str = $"Revit {(int)version}";
            // Revit2009 also stands for older files, giving "Revit N or Earlier".
            if (version == RevitVersion.Revit2009) str = $"{str} or Earlier";
            return str;
        }
    }
}
