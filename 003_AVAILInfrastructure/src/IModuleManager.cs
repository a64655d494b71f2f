/*
 * Runs module loading, loads a single module by name, and raises events for download progress and
 * for load completion.
 */
using System;
using System.Collections.Generic;

namespace AVAIL.Infrastructure
{
    public interface IModuleManager
    {
        IEnumerable<IModuleInfo> Modules { get; }

        void Run();

        void LoadModule(string moduleName);

        event EventHandler<ModuleDownloadProgressChangedEventArgs> ModuleDownloadProgressChanged;

        event EventHandler<LoadModuleCompletedEventArgs> LoadModuleCompleted;
    }
}
