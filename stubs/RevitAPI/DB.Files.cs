// Plain stand-in for the CAD host's API (namespace Autodesk.Revit.DB, model paths and file options):
// only what the project's code calls. Paths and options are plain values; of a model file (an OLE
// compound file) only the release in its BasicFileInfo stream is read, with OpenMcdf.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using OpenMcdf;

namespace Autodesk.Revit.DB
{
    public class ModelPath
    {
        internal ModelPath(string path) { UserVisiblePath = path ?? string.Empty; }
        internal static ModelPath EmptyPath => new ModelPath(string.Empty);
        internal string UserVisiblePath { get; }
        internal Guid ModelGuid { get; set; }
        public Guid GetModelGUID() => ModelGuid;
        public bool Empty => UserVisiblePath.Length == 0;
    }

    public static class ModelPathUtils
    {
        public static string ConvertModelPathToUserVisiblePath(ModelPath path) => path?.UserVisiblePath ?? string.Empty;
        public static ModelPath ConvertUserVisiblePathToModelPath(string strPath) => new ModelPath(strPath);

        /// <summary>The file name without folder and extension; both separators count, as model paths are written with backslashes.</summary>
        internal static string FileTitle(string path)
        {
            path = path ?? string.Empty;
            var name = path.Substring(path.LastIndexOfAny(new[] { '\\', '/' }) + 1);
            var dot = name.LastIndexOf('.');
            return dot > 0 ? name.Substring(0, dot) : name;
        }
    }

    public class SaveAsOptions
    {
        private WorksharingSaveAsOptions _worksharingOptions;
        public bool OverwriteExistingFile { get; set; }
        public void SetWorksharingOptions(WorksharingSaveAsOptions worksharingOptions) => _worksharingOptions = worksharingOptions;
    }

    public class WorksharingSaveAsOptions
    {
        public bool SaveAsCentral { get; set; }
        public SimpleWorksetConfiguration OpenWorksetsDefault { get; set; }
    }

    public class OpenOptions
    {
        private WorksetConfiguration _worksetConfiguration;
        public DetachFromCentralOption DetachFromCentralOption { get; set; }
        public bool Audit { get; set; }
        public bool AllowOpeningLocalByWrongUser { get; set; }
        public void SetOpenWorksetsConfiguration(WorksetConfiguration config) => _worksetConfiguration = config;
    }

    public class WorksetConfiguration
    {
        public WorksetConfiguration(WorksetConfigurationOption option) { Option = option; }
        internal WorksetConfigurationOption Option { get; }
        internal List<WorksetId> OpenWorksets { get; } = new List<WorksetId>();
        public void Open(IList<WorksetId> worksetsToOpen) => OpenWorksets.AddRange(worksetsToOpen);
    }

    public class WorksetPreview
    {
        public WorksetId Id { get; }
        public string Name { get; }
    }

    /// <summary>Local copies of a central model: a file copy. The worksets are read from the file by the host; none are read here.</summary>
    public static class WorksharingUtils
    {
        public static void CreateNewLocal(ModelPath sourcePath, ModelPath targetPath)
            => System.IO.File.Copy(ModelPathUtils.ConvertModelPathToUserVisiblePath(sourcePath), ModelPathUtils.ConvertModelPathToUserVisiblePath(targetPath), true);

        public static IList<WorksetPreview> GetUserWorksetInfo(ModelPath path) => new List<WorksetPreview>();
    }

    public enum DetachFromCentralOption { DoNotDetach, DetachAndPreserveWorksets, DetachAndDiscardWorksets }

    public class ImageExportOptions
    {
        public string FilePath { get; set; } = string.Empty;
        public ImageFileType HLRandWFViewsFileType { get; set; }
        public ImageFileType ShadowViewsFileType { get; set; }
        public ImageResolution ImageResolution { get; set; }
        public ExportRange ExportRange { get; set; }
        public FitDirectionType FitDirection { get; set; }
        public ZoomFitType ZoomType { get; set; }
        public int PixelSize { get; set; } = 512;
        public int Zoom { get; set; }
        public bool ShouldCreateWebSite { get; set; }
        public void SetViewsAndSheets(IList<ElementId> viewsAndSheets) => ViewsAndSheets = viewsAndSheets;
        internal IList<ElementId> ViewsAndSheets { get; private set; } = new List<ElementId>();
        public static bool IsValidFileName(string fileName) => !string.IsNullOrEmpty(fileName) && fileName.IndexOfAny(System.IO.Path.GetInvalidPathChars()) < 0;
    }

    /// <summary>Basic facts about a model file, read from its "BasicFileInfo" stream (UTF-16 text).</summary>
    public class BasicFileInfo
    {
        /// <summary>The release the file was saved in: the first "Revit" and four-digit year of the stream; empty without one.</summary>
        public string Format { get; private set; } = string.Empty;

        /// <summary>Throws when the file is missing or not a compound file.</summary>
        public static BasicFileInfo Extract(string file)
        {
            if (!System.IO.File.Exists(file)) throw new System.IO.FileNotFoundException(file);
            using (var root = RootStorage.OpenRead(file))
            {
                if (!root.TryOpenStream("BasicFileInfo", out var stream)) return new BasicFileInfo();
                using (var reader = new System.IO.StreamReader(stream, Encoding.Unicode))
                {
                    return new BasicFileInfo { Format = Regex.Match(reader.ReadToEnd(), @"Revit\s+\d{4}").Value };
                }
            }
        }

        public static bool IsValidURL(string url) => Uri.TryCreate(url, UriKind.Absolute, out var uri)
            && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
    }

}
