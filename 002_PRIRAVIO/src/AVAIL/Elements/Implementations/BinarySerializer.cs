using AVAIL.Elements.Models;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace AVAIL.Elements.Implementations
{
    /// <summary>
    /// Packs a project with its elements and instances into one byte array and back: four
    /// length-prefixed UTF-8 JSON strings in a fixed order (plug-in project, project, elements,
    /// instances). JSON keeps the files readable by another build of this assembly.
    /// </summary>
    public static class BinarySerializer
    {
        public static byte[] Serialize(PluginProject pluginProject, Project project, IEnumerable<Element> elements, IEnumerable<ElementInstance> instances)
        {
            using (var stream = new MemoryStream())
            {
                using (var writer = new BinaryWriter(stream, Encoding.UTF8))
                {
                    writer.Write(JsonConvert.SerializeObject(pluginProject));
                    writer.Write(JsonConvert.SerializeObject(project));
                    writer.Write(JsonConvert.SerializeObject(elements.ToList()));
                    writer.Write(JsonConvert.SerializeObject(instances.ToList()));
                }
                return stream.ToArray();
            }
        }

        public static void Deserialize(byte[] data, out PluginProject pluginProject, out Project project, out List<Element> elements, out List<ElementInstance> instances)
        {
            using (var reader = new BinaryReader(new MemoryStream(data), Encoding.UTF8))
            {
                pluginProject = JsonConvert.DeserializeObject<PluginProject>(reader.ReadString());
                project = JsonConvert.DeserializeObject<Project>(reader.ReadString());
                elements = JsonConvert.DeserializeObject<List<Element>>(reader.ReadString());
                instances = JsonConvert.DeserializeObject<List<ElementInstance>>(reader.ReadString());
            }
        }
    }
}
