using System;

namespace AVAIL.Infrastructure
{
    public class ModuleDownloadProgressChangedEventArgs : EventArgs
    {
        public ModuleDownloadProgressChangedEventArgs(IModuleInfo moduleInfo, long bytesReceived, long totalBytesToReceive)
        {
            ModuleInfo = moduleInfo;
            BytesReceived = bytesReceived;
            TotalBytesToReceive = totalBytesToReceive;
        }

        public IModuleInfo ModuleInfo { get; }

        public long BytesReceived { get; }

        public long TotalBytesToReceive { get; }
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
