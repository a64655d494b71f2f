using System;
using Autodesk.Revit.UI;

namespace Avail.RevitPlugin.UI.Helpers
{
    /// <summary>
    /// The id of the plug-in's dock pane (the project navigator).
    /// </summary>
    public static class AvailDockPanel
    {
        public const string DOCKABLE_PANE_TITLE = "AVAIL";

        public static readonly Guid DOCKABLE_PANE_GUID = new Guid("{8BEA2CB3-4656-4FC9-93A1-4C9E46162D03}");

        public static readonly DockablePaneId DOCKABLE_PANE_ID = new DockablePaneId(DOCKABLE_PANE_GUID);
    }
}
