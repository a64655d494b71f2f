/*
 * Works with add-ins through a settable plugin service: tag generators for a file, thumbnail and
 * drag handling, starting the add-ins, and listing those that failed as string pairs.
 */
using Avail.Plugin;
using System;
using System.Collections.Generic;

namespace AVAIL.Infrastructure.Interfaces
{
    public interface IAddinService
    {
        IPluginService PluginService { get; set; }

        IEnumerable<ITagGenerator> GetTagGenerators(string file);

        bool VirtualizeThumbnail(string file, out ISimpleThumbnail thumbnail);
        bool Drag(string file);

        IEnumerable<System.Tuple<string, string>> GetFailedAddins();
        void StartAddins();
    }
}
