// Plain stand-in for the CAD host's API (fabrication content in namespace Autodesk.Revit.DB): only
// what the project's code calls. A configuration is a folder on disk: its item folders are the
// sub-folders, their item files the files in them. No configuration is installed with the stand-in,
// so the machine has none to offer.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Autodesk.Revit.DB.Fabrication
{
    public enum ValidationStatus { Valid, DimensionInvalid }
}

namespace Autodesk.Revit.DB
{
    public class FabricationConfigurationInfo
    {
        public string Name { get; }
        public string Path { get; }

        public static IList<FabricationConfigurationInfo> GetAllFabricationConfigurations() => new List<FabricationConfigurationInfo>();
    }

    /// <summary>The fabrication configuration of one document.</summary>
    public class FabricationConfiguration
    {
        private static readonly Dictionary<Document, FabricationConfiguration> ByDocument = new Dictionary<Document, FabricationConfiguration>();
        private readonly List<FabricationItemFile> _loaded = new List<FabricationItemFile>();
        private FabricationConfigurationInfo _info;

        private FabricationConfiguration() { }

        public static FabricationConfiguration GetFabricationConfiguration(Document document)
        {
            if (!ByDocument.TryGetValue(document, out var configuration))
            {
                configuration = new FabricationConfiguration();
                ByDocument[document] = configuration;
            }
            return configuration;
        }

        public string Name => _info?.Name ?? string.Empty;
        public bool HasValidConfiguration() => _info != null && Directory.Exists(_info.Path);
        public bool CanBeSwapped() => _loaded.Count == 0;
        public void SetConfiguration(FabricationConfigurationInfo fabricationConfigurationInfo) => _info = fabricationConfigurationInfo;
        public FabricationConfigurationInfo GetFabricationConfigurationInfo() => _info;

        public void ReloadConfiguration()
        {
            if (!HasValidConfiguration()) throw new Exceptions.InvalidOperationException("The fabrication configuration is not valid.");
            _loaded.RemoveAll(f => !File.Exists(f.Identifier));
        }

        public IList<FabricationItemFolder> GetItemFolders()
            => _info == null || !Directory.Exists(_info.Path)
                ? new List<FabricationItemFolder>()
                : Directory.GetDirectories(_info.Path).OrderBy(d => d).Select(d => new FabricationItemFolder(d)).ToList();

        public IList<FabricationItemFile> LoadItemFiles(IList<FabricationItemFile> itemFiles)
        {
            foreach (var file in itemFiles.Where(f => !_loaded.Any(l => l.Identifier == f.Identifier))) _loaded.Add(file);
            return new List<FabricationItemFile>();
        }

        public IList<FabricationItemFile> GetAllLoadedItemFiles() => _loaded.ToList();
    }

    public class FabricationItemFolder
    {
        private readonly string _path;
        internal FabricationItemFolder(string path) { _path = path; }
        public string Name => Path.GetFileName(_path);
        public IList<FabricationItemFile> GetItemFiles() => Directory.GetFiles(_path).OrderBy(f => f).Select(f => new FabricationItemFile(f)).ToList();
    }

    public class FabricationItemFile
    {
        internal FabricationItemFile(string identifier) { Identifier = identifier; }
        public string Identifier { get; }
    }

    public class FabricationPartType : ElementType { }

    public class FabricationPart : Element
    {
        public Fabrication.ValidationStatus ValidationStatus { get; set; } = Fabrication.ValidationStatus.Valid;

        public static FabricationPart Create(Document document, FabricationItemFile itemFile, ElementId levelId)
            => document.AddElement(new FabricationPart { Name = Path.GetFileNameWithoutExtension(itemFile.Identifier), LevelId = levelId });
    }
}
