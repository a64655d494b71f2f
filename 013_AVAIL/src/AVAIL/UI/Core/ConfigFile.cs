using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace AVAIL.UI.Core
{
    /// <summary>
    /// A JSON settings file made of named sections. A missing file or section reads as a new,
    /// empty section; SetSection writes the whole file at once.
    /// </summary>
    public class ConfigFile
    {
        private readonly string _path;

        public ConfigFile(string path)
        {
            _path = path;
        }

        public T GetSection<T>(string sectionName) where T : new()
        {
            var root = Read();
            var section = root[sectionName];
            if (section == null || section.Type == JTokenType.Null)
            {
                return new T();
            }
            return section.ToObject<T>();
        }

        public void SetSection<T>(T section, string sectionName)
        {
            var root = Read();
            root[sectionName] = section == null ? JValue.CreateNull() : JToken.FromObject(section);

            var directory = Path.GetDirectoryName(_path);
            if (!string.IsNullOrEmpty(directory))
            {
                Directory.CreateDirectory(directory);
            }
            File.WriteAllText(_path, root.ToString(Formatting.Indented));
        }

        private JObject Read()
        {
            if (!File.Exists(_path))
            {
                return new JObject();
            }

            var text = File.ReadAllText(_path);
            return string.IsNullOrWhiteSpace(text) ? new JObject() : JObject.Parse(text);
        }
    }
}
