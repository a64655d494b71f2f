using System;

namespace AVAIL.Infrastructure
{
    /// <summary>
    /// Modules come from local folders, so no download progress is reported.
    /// </summary>
    public class ModuleDownloadProgressChangedEventArgs : EventArgs
    {
    }

    public class LoadModuleCompletedEventArgs : EventArgs
    {
        public LoadModuleCompletedEventArgs(IModuleInfo moduleInfo, Exception error)
        {
            ModuleInfo = moduleInfo;
            Error = error;
        }

        public IModuleInfo ModuleInfo { get; }

        /// <summary>
        /// Null when the module loaded.
        /// </summary>
        public Exception Error { get; }
    }
}
