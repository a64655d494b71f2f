// Plain stand-in for the CAD host's API (namespace Autodesk.Revit.DB, model paths and file options):
// only what the project's code calls. No file format is read or written: paths and options are
// plain values.
using System;
using System.Collections.Generic;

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

    public class FilePath : ModelPath
    {
        public FilePath(string path) : base(path) { }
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
        public ElementId PreviewViewId { get; set; } = ElementId.InvalidElementId;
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
        public WorksetConfiguration() : this(WorksetConfigurationOption.OpenAllWorksets) { }
        public WorksetConfiguration(WorksetConfigurationOption option) { Option = option; }
        internal WorksetConfigurationOption Option { get; }
        internal List<WorksetId> OpenWorksets { get; } = new List<WorksetId>();
        public void Open(IList<WorksetId> worksetsToOpen) => OpenWorksets.AddRange(worksetsToOpen);
    }

    public class WorksetPreview
    {
        public WorksetPreview(WorksetId id, string name)
        {
            Id = id;
            Name = name;
        }

        public WorksetId Id { get; }
        public string Name { get; }
    }

    /// <summary>Local copies of a central model: a file copy, and the worksets recorded for a path.</summary>
    public static class WorksharingUtils
    {
        private static readonly Dictionary<string, IList<WorksetPreview>> Worksets = new Dictionary<string, IList<WorksetPreview>>(StringComparer.OrdinalIgnoreCase);

        public static void CreateNewLocal(ModelPath sourcePath, ModelPath targetPath)
        {
            var source = ModelPathUtils.ConvertModelPathToUserVisiblePath(sourcePath);
            var target = ModelPathUtils.ConvertModelPathToUserVisiblePath(targetPath);
            System.IO.File.Copy(source, target, true);
            if (Worksets.TryGetValue(source, out var worksets)) Worksets[target] = worksets;
        }

        public static IList<WorksetPreview> GetUserWorksetInfo(ModelPath path)
            => Worksets.TryGetValue(ModelPathUtils.ConvertModelPathToUserVisiblePath(path), out var worksets) ? worksets : new List<WorksetPreview>();

        /// <summary>Records the worksets a model file has (the host reads them from the file).</summary>
        public static void SetUserWorksetInfo(ModelPath path, IList<WorksetPreview> worksets) => Worksets[ModelPathUtils.ConvertModelPathToUserVisiblePath(path)] = worksets;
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
        public int PixelSize { get; set; }
        public int Zoom { get; set; }
        public bool ShouldCreateWebSite { get; set; }
        public void SetViewsAndSheets(IList<ElementId> viewsAndSheets) => ViewsAndSheets = viewsAndSheets;
        internal IList<ElementId> ViewsAndSheets { get; private set; } = new List<ElementId>();
        public static bool IsValidFileName(string fileName) => !string.IsNullOrEmpty(fileName) && fileName.IndexOfAny(System.IO.Path.GetInvalidPathChars()) < 0;
    }

    /// <summary>Basic facts about a model file; without a file format, they are what the caller set or read from the name.</summary>
    public class BasicFileInfo
    {
        public string Format { get; set; } = string.Empty;
        public bool IsWorkshared { get; set; }

        public static BasicFileInfo Extract(string file)
        {
            if (!System.IO.File.Exists(file)) throw new System.IO.FileNotFoundException(file);
            return new BasicFileInfo();
        }

        public static bool IsValidURL(string url) => Uri.TryCreate(url, UriKind.Absolute, out _);
    }

}
