using System.Collections.Generic;

namespace AVAIL.Elements.Models
{
    /// <summary>
    /// A project with its elements and instances as read back from one stored file.
    /// </summary>
    public class ElementsRecievedArgs
    {
        public ElementsRecievedArgs(PluginProject pluginProject,
                                    Project project,
                                    IEnumerable<Element> elements,
                                    IEnumerable<ElementInstance> instances)
        {
            PluginProject = pluginProject;
            Project = project;
            Elements = elements;
            Instances = instances;
        }

        public PluginProject PluginProject { get; }

        public Project Project { get; }

        public IEnumerable<Element> Elements { get; }

        public IEnumerable<ElementInstance> Instances { get; }
    }
}
