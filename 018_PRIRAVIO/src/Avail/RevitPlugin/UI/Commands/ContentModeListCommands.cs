using AVAIL.UI.Core.Commands;

namespace Avail.RevitPlugin.UI.Commands
{
    /// <summary>
    /// Commands of the content list view; static, so the view and its presenter share them.
    /// </summary>
    public class ContentModeListCommands
    {
        public static CompositeCommand ViewLoadedCommand = new CompositeCommand();
    }
}
