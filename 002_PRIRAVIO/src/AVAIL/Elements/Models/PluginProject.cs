using System;

namespace AVAIL.Elements.Models
{
    /// <summary>
    /// The plug-in that sends a project: its application id and its host version (e.g. "Revit2024").
    /// The version names the storage folder the project is written to.
    /// </summary>
    public class PluginProject
    {
        public Guid PluginId { get; set; }

        public string Version { get; set; }
    }
}
