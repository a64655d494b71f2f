using System.Collections.ObjectModel;

namespace AVAIL.Infrastructure.Modularity
{
    public class ModuleInfo : IModuleInfo
    {
        public Collection<string> DependsOn { get; set; } = new Collection<string>();

        public InitializationMode InitializationMode { get; set; }

        public string ModuleName { get; set; }

        /// <summary>
        /// The assembly qualified name of the module's type.
        /// </summary>
        public string ModuleType { get; set; }

        /// <summary>
        /// Where the module's assembly was found, as a file URI; empty for types already loaded.
        /// </summary>
        public string Ref { get; set; }

        public ModuleState State { get; set; }
    }
}
