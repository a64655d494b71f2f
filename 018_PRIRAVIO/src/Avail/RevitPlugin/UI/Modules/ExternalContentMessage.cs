using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Hydrogen.Net.Core.Models;
using Newtonsoft.Json;

namespace Avail.RevitPlugin.UI.Modules
{
    /// <summary>
    /// Reads the files of a drag, double-click or download message from the desktop app: its
    /// "Content" entry holds a JSON list of content items, each with the local file path.
    /// </summary>
    public static class ExternalContentMessage
    {
        public static List<string> GetFilepaths(Dictionary<string, string> message)
        {
            if (message == null || !message.TryGetValue("Content", out var content) || string.IsNullOrEmpty(content))
            {
                return new List<string>();
            }

            var items = JsonConvert.DeserializeObject<List<PluginContentDTO>>(content) ?? new List<PluginContentDTO>();
            return items.Select(x => x?.Filepath).Where(x => !string.IsNullOrEmpty(x)).ToList();
        }

        public static bool HasExtension(string filepath, string extension)
        {
            return string.Equals(Path.GetExtension(filepath), extension, StringComparison.OrdinalIgnoreCase);
        }
    }
}
