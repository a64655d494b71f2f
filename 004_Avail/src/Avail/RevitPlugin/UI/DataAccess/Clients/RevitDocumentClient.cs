/*
 * Sends a Revit project's data to the Elements service through IElementCommunicator. SyncProject
 * tags the upload with a Revit version string and the plugin id, transforms the project view model
 * and its list items into models, and sends them with an empty instance list; a failure is logged
 * rather than thrown. BuildRevitInstances turns each family instance in a document into a
 * RevitInstance with family, type, level and optional room names, and logs how long the collection
 * took.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AVAIL.Elements.Models;
using AVAIL.Elements.SDK;
using Autodesk.Revit.DB;
using Avail.RevitPlugin.UI.Extensions;
using Avail.RevitPlugin.UI.Helpers;
using Avail.RevitPlugin.UI.Interfaces;
using Avail.RevitPlugin.UI.Models;
using Avail.RevitPlugin.UI.ViewModels;
using Common.Logging;

namespace Avail.RevitPlugin.UI.DataAccess.Clients
{
    public sealed class RevitDocumentClient : Interfaces.IRevitDocumentClient, IDisposable
    {
        protected static readonly ILog LOG = LogManager.GetLogger("Avail.RevitPlugin.UI");
        private readonly IPluginService _pluginService;
        private readonly IElementCommunicator  _elementCommunicator;
        
        public RevitDocumentClient(IPluginService pluginService, IElementCommunicator elementCommunicator)
        {
            _pluginService = pluginService;
            _elementCommunicator = elementCommunicator;
        }

        public void Dispose()
        {
            // No resources are released here; Dispose only suppresses finalization.
            GC.SuppressFinalize(this);
        }

        public void SyncProject(ProjectViewModel revitProject)
        {

            try
            {
                // A null app id from the plugin service is sent as Guid.Empty.
                var pluginProject = new PluginProject
                {
                    Version = $"Revit{RevitApp.RevitVersion}",
                    PluginId = _pluginService.GetAppId() ?? Guid.Empty,
                };

                var revitProjectModel = revitProject.Transform();
                var dataItems = revitProject.ProjectData.ListItems.Transform();

                // The instance list is empty, so this call sends no instance data.
                _elementCommunicator.Send(pluginProject,revitProjectModel,dataItems,new List<ElementInstance>());
                
            }
            catch (Exception e)
            {
                LOG.Error($"Failed to call Elements API for creating Revit Project '{revitProject.ProjectId}' - ERROR ", e);

            }

        }

        private List<RevitInstance> BuildRevitInstances(Document document, bool syncRooms = false)
        {
            System.Diagnostics.Stopwatch watch = new System.Diagnostics.Stopwatch();
            watch.Start();

            List<RevitInstance> instances = new List<RevitInstance>();
            var familyInstances = document.FindFamilyInstances().ToList();
            // Maps level ids to names; InvalidElementId is added below so that instances without a
            // level get an empty string instead of a KeyNotFoundException.
            var levelDictionary = document.GetLevels().ToDictionary(x => x.Id, x => x.Name);
            levelDictionary.Add(ElementId.InvalidElementId, string.Empty);

            // The same list is passed to every DetermineRoom call.
            var rooms = new List<Autodesk.Revit.DB.Architecture.Room>();

            foreach (var familyInstance in familyInstances)
            {
                // Room is empty unless syncRooms is true, and null when DetermineRoom returns
                // null.
                var instance = new RevitInstance
                {
                    UniqueId = familyInstance.UniqueId,
                    ParentId = familyInstance.Symbol.Family.UniqueId,
                    ParentName = familyInstance.Symbol.FamilyName,
                    Name = familyInstance.Symbol.Name,
                    Level = levelDictionary[familyInstance.LevelId],
                    Room = syncRooms ? familyInstance.DetermineRoom(rooms)?.Name : string.Empty,
                    ItemType = nameof(Autodesk.Revit.DB.FamilyInstance)
                };

                instances.Add(instance);
            }

            watch.Stop();
            LOG.Info($"Instance Collection for Project '{document.PathName}' took {watch.Elapsed} for {instances.Count} items.");

            return instances;
        }
    }
}
