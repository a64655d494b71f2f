// Plain stand-in for the maker's RPC plug-in start (namespace RenveLia): OnStartup prepares what the
// plug-in's utilities need (the Enscape asset folder) and marks the plug-in as started.
using RenveLia.Utility;

namespace RenveLia
{
    public class Application
    {
        /// <summary>True once OnStartup has run in this process.</summary>
        public static bool Started { get; private set; }

        public void OnStartup()
        {
            RPCConverterUtility.CreateEnscapeAssetFolderStructure();
            Started = true;
        }
    }
}
