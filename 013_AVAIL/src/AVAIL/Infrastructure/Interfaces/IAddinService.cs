/*
 * Contract for starting add-ins, passing them files to drag, load or check, reporting finished
 * downloads, and listing failed add-ins.
 */
using System.Collections.Generic;

namespace AVAIL.Infrastructure.Interfaces;

public interface IAddinService
{
    IPluginService PluginService { get; set; }

    void StartAddins();

    bool Drag(string file);
    bool Load(string file);
    bool CanLoad(string file);

    bool DownloadFinished(IContent content, string downloadedFile);

    IEnumerable<System.Tuple<string, string>> GetFailedAddins();
}
