/*
 * Defines how a plugin project, its project, elements and instances are saved to disk and loaded
 * back. StartWatching and StopWatching are separate calls that control file watching. Changed
 * files and errors are reported through the two events as strings.
 */
using AVAIL.Elements.Models;
using System;
using System.Collections.Generic;

namespace AVAIL.Elements.Interfaces
{
    public interface IFileStorage : IDisposable
    {
        event EventHandler<string> FileChanged;

        event EventHandler<string> OnError;

        /// <summary>
        ///  Save the specified project
        /// </summary>
        /// <returns>Path where project was saved</returns>
        string Save(
            PluginProject pluginProject,
            Project project,
            IEnumerable<Element> elements,
            IEnumerable<ElementInstance> instances);

        IEnumerable<string> LoadFilesFromDisk();


        /// <summary>
        /// Load a Project from disk
        /// </summary>
        void Load(string path,
            out PluginProject pluginProject,
            out Project project,
            out IEnumerable<Element> elements,
            out IEnumerable<ElementInstance> instances);

        void StartWatching();

        void StopWatching();
    }
}
