using AVAIL.UI.Core.Commands;

namespace Avail.RevitPlugin.UI.Commands
{
    /// <summary>
    /// Commands of the thumbnail generator window; static, so the view and its presenter share them.
    /// </summary>
    public class ThumbnailGeneratorCommands
    {
        public static CompositeCommand StartCommand = new CompositeCommand();
        public static CompositeCommand StopCommand = new CompositeCommand();
        public static CompositeCommand BrowseForProjectFileCommand = new CompositeCommand();
    }
}
