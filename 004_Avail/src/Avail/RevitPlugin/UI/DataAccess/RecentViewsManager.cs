/*
 * Keeps, per project id, a most-recent-first list of viewed unique ids with UTC timestamps, capped
 * at 25 projects and 10 views each. The data is loaded once from recent_views.json in a
 * per-Revit-version app data folder, and the whole dictionary is rewritten after every update.
 * Read failures start from an empty dictionary and write failures are ignored.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Avail.RevitPlugin.UI.DataAccess.Interfaces;
using Avail.RevitPlugin.UI.Helpers;
using Newtonsoft.Json;

namespace Avail.RevitPlugin.UI.DataAccess
{
    public class RecentViewsManager : IRecentViewsManager
    {
        private const int _maxProjects = 25;
        private const int _maxViewsPerProject = 10;
        private Dictionary<string, List<ViewEntry>> _recentViews;

        /// <summary>
        /// Field initializers run before the constructor body, so the path is already set when
        /// LoadData reads it.
        /// </summary>
        private string _filePath = Path.Combine(
            AVAIL.Infrastructure.Utility.Environment.AvailAppData("AVAIL.Revit", RevitApp.RevitVersion.ToString()),
            "recent_views.json");

        public RecentViewsManager()
        {
            LoadData();
        }

        private void LoadData()
        {
            try
            {
                if (File.Exists(_filePath))
                {
                    var json = File.ReadAllText(_filePath);
                    // A file containing JSON null deserializes to null and is replaced with an
                    // empty dictionary.
                    _recentViews = JsonConvert.DeserializeObject<Dictionary<string, List<ViewEntry>>>(json)
                                   ?? new Dictionary<string, List<ViewEntry>>();
                }
                else
                {
                    _recentViews = new Dictionary<string, List<ViewEntry>>();
                }
            }
            catch
            {
                _recentViews = new Dictionary<string, List<ViewEntry>>();
            }
        }

        public void UpdateRecentView(string projectId, string uniqueId)
        {
            if (!_recentViews.ContainsKey(projectId))
            {
                // A new project at the limit evicts one first, so adding it leaves the count at
                // 25.
                if (_recentViews.Count >= _maxProjects)
                {
                    RemoveOldestProject();
                }

                _recentViews[projectId] = new List<ViewEntry>();
            }

            var views = _recentViews[projectId];
            var existing = views.FirstOrDefault(v => v.UniqueId == uniqueId);
            // Removing an existing entry before inserting moves a revisited view to the front
            // instead of duplicating it.
            if (existing != null)
            {
                views.Remove(existing);
            }

            views.Insert(0, new ViewEntry { UniqueId = uniqueId, LastViewed = DateTime.UtcNow });

            // Example: 10 entries plus a new id make 11, and the last, oldest entry is dropped.
            if (views.Count > _maxViewsPerProject)
            {
                views.RemoveAt(views.Count - 1);
            }

            SaveData();
        }

        public List<ViewEntry> GetRecentViews(string projectId)
        {
            if (!_recentViews.TryGetValue(projectId, out var views))
            {
                return new List<ViewEntry>();
            }

            // The stored list itself is returned, so changes the caller makes to it end up in the
            // file at the next save.
            return views;
        }

        private void RemoveOldestProject()
        {
            // Picks the project whose newest entry is earliest. Max throws on a project with an
            // empty list, for example one loaded from the file that way.
            var oldestProjectId = _recentViews
                .OrderBy(p => p.Value.Max(v => v.LastViewed))
                .First()
                .Key;

            _recentViews.Remove(oldestProjectId);
        }

        private void SaveData()
        {
            try
            {
                // The folder is created first because WriteAllText does not create missing
                // directories.
                Directory.CreateDirectory(Path.GetDirectoryName(_filePath));
                var json = JsonConvert.SerializeObject(_recentViews, Formatting.Indented);
                File.WriteAllText(_filePath, json);
            }
            catch
            {
            }
        }
    }
}
