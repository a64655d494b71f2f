using System.Collections.Generic;
using System.IO;
using Autodesk.Revit.DB;

namespace Avail.RevitPlugin.UI.Helpers
{
    /// <summary>
    /// Names, texts and paths the plug-in shares: ribbon items and the external command classes
    /// they run, tooltips, the settings file.
    /// </summary>
    public static class Constants
    {
        public const string RIBBON_BROWSE_PROJECT = "AVAIL";
        public const string RIBBON_LAUNCH_PRIRAVIO = "Launch AVAIL";
        public const string RIBBON_OPEN_DESKTOP = "Open Desktop";
        public const string RIBBON_RECONNECT = "Reconnect";
        public const string RIBBON_ABOUT = "About";
        public const string RIBBON_BATCH_THUMBNAILS = "Batch Thumbnails";

        public const string RIBBON_COMMAND_TOGGLE = "Avail.RevitPlugin.UI.RevitCommands.ToggleCommand";
        public const string RIBBON_COMMAND_LAUNCH_PRIRAVIO = "Avail.RevitPlugin.UI.RevitCommands.LaunchCommand";
        public const string RIBBON_COMMAND_RECONNECT = "Avail.RevitPlugin.UI.RevitCommands.ReconnectCommand";
        public const string RIBBON_COMMAND_ABOUT = "Avail.RevitPlugin.UI.RevitCommands.AboutCommand";
        public const string RIBBON_COMMAND_BATCH_THUMBNAILS = "Avail.RevitPlugin.UI.RevitCommands.BatchImageProcessCommand";
        public const string RIBBON_AVAILABILITY_BATCH_THUMBNAILS = "Avail.RevitPlugin.UI.RevitCommands.BatchImageProcessCommandAvailability";

        public const string TOOLTIP_LAUNCH_PRIRAVIO = "Launch AVAIL and show the AVAIL panel";
        public const string TOOLTIP_OPEN_PRIRAVIO = "Show or hide the AVAIL panel";
        public const string TOOLTIP_PRIRAVIO_NOT_INSTALLED = "AVAIL Desktop is not installed";
        public const string TOOLTIP_PRIRAVIO_DISCONNECTED = "Not connected to AVAIL Desktop: click to launch it";
        public const string TOOLTIP_RECONNECT = "Reconnect to AVAIL Desktop";
        public const string TOOLTIP_ABOUT = "About AVAIL for Revit";
        public const string TOOLTIP_BATCH_THUMBNAILS = "Generate thumbnails for a folder of files";

        public const string HELP_URL = "https://www.vendor.example";

        /// <summary>
        /// The plug-in's settings file (sections such as "GeneralSettings").
        /// </summary>
        public static readonly string CONFIG_FILE_PATH = Path.Combine(AVAIL.Infrastructure.Utility.Environment.AvailAppData("AVAIL.Revit"), "config.json");

        /// <summary>
        /// Annotation categories whose symbols are not tags.
        /// </summary>
        public static readonly List<BuiltInCategory> NON_TAG_ANNOTATION_SYMBOLS = new List<BuiltInCategory>
        {
            BuiltInCategory.OST_TitleBlocks,
            BuiltInCategory.OST_ElevationMarks,
            BuiltInCategory.OST_SpotElevations,
        };
    }
}
