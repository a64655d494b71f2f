/*
 * Reports whether it can load a module's type and loads it, raising progress and completion events
 * as it does so.
 */
using System;

namespace AVAIL.Infrastructure
{
    public interface IModuleTypeLoader
    {
        bool CanLoadModuleType(IModuleInfo moduleInfo);

        void LoadModuleType(IModuleInfo moduleInfo);

        event EventHandler<ModuleDownloadProgressChangedEventArgs> ModuleDownloadProgressChanged;

        event EventHandler<LoadModuleCompletedEventArgs> LoadModuleCompleted;
    }
}
