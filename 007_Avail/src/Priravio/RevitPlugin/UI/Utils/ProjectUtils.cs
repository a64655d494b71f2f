/*
 * Opens a workshared model file in Revit according to the user's choice in a central-file dialog.
 * The choices are to detach (possibly through a temporary central saved from the current
 * document), to open the central itself, or to create a new local copy in the temp upgrade folder.
 * OpenCentral drives the choice and hands off to GetTempModelPath or OpenNewLocalFromModelPath.
 * Failures are logged and published as non-fatal error events rather than thrown.
 * CreateTempUpgradePath prepares the shared temp folder and its per-version subfolder.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using AVAIL.Infrastructure.Events;
using static Avail.RevitPlugin.UI.Commands.ContentModeCommands;
using Avail.RevitPlugin.UI.Helpers;
using Avail.RevitPlugin.UI.Models;
using Avail.RevitPlugin.UI.Views;
using static AVAIL.UI.Core.Events.AvailEvents;
using Common.Logging;
using Hydrogen.Net.Core.Models;
using System;
using System.Collections.Generic;
using System.IO;
using ErrorEventArgs = AVAIL.UI.Core.Events.AvailEvents.ErrorEventArgs;
using PluginContentDTO = Hydrogen.Net.Core.Models.PluginContentDTO;
using Avail.RevitPlugin.UI.Enums;

namespace Avail.RevitPlugin.UI.Utils
{
    public class ProjectUtils
    {
        /// <summary>
        /// ILog
        /// </summary>
        private static readonly ILog LOG = LogManager.GetLogger("Priravio.RevitPlugin.UI");

        /// <summary>
        /// Returns true only when a document ended up open. A cancelled dialog returns false before
        /// anything is touched, and the CreateLocal choice returns its own result directly.
        /// </summary>
        private bool OpenCentral(UIApplication application, Document fromDocument, PluginContentDTO dto, string filepath, string filename)
        {
            UIDocument uiDocument = null;
            var modelPath = GetWSAPIModelPath(filepath);
            OpenOptions openOptions = new OpenOptions();
            bool detachedPrevious = false;

            var openCentralAlert = new RevitOpenCentralAlert(filename, modelPath);

            // GetValueOrDefault treats a null dialog result the same as cancel.
            if (!openCentralAlert.ShowDialog().GetValueOrDefault())
            {
                return false;
            }

            if (openCentralAlert.OpenCentralOption == OpenCentralOption.Detach)
            {
                // When filepath converts to an empty model path, the current document is first
                // saved as a central in the temp folder, and that copy is opened instead.
                if (modelPath.Empty)
                {
                    modelPath = GetTempModelPath(application, fromDocument, dto, filename);
                }

                openOptions.AllowOpeningLocalByWrongUser = true;
                openOptions.Audit = false;
                // Passed as the last argument of OpenAndActivateDocument; it is true only for the
                // Detach choice.
                detachedPrevious = true;
            }
            else if (openCentralAlert.OpenCentralOption == OpenCentralOption.OpenCentral)
            {
                openOptions.SetOpenWorksetsConfiguration(new WorksetConfiguration(WorksetConfigurationOption.OpenLastViewed));
                openOptions.DetachFromCentralOption = DetachFromCentralOption.DoNotDetach;
                openOptions.AllowOpeningLocalByWrongUser = true;
                openOptions.Audit = true;
            }
            else if (openCentralAlert.OpenCentralOption == OpenCentralOption.CreateLocal)
            {
                // The local file goes into the temp upgrade folder under this content's Avaid,
                // with the folder created first. This branch skips the shared open code below.
                var localFilepath = PathUtils.GetTempUpgradePath(dto.Avaid, filename, true);
                var centralPath = GetWSAPIModelPath(filepath);
                var localPath = GetWSAPIModelPath(localFilepath);
                return OpenNewLocalFromModelPath(application, centralPath, localPath, fromDocument);
            }

            // The open only happens when a still-valid source document is present; with a null or
            // already closed fromDocument, nothing opens and the method returns false.
            if (fromDocument != null)
            {
                if (fromDocument.IsValidObject)
                {
                    try
                    {
                        // A failure to remove the active-document entry is logged but does not
                        // stop the open.
                        RevitApp.RemoveActiveDocument(filepath);
                    }
                    catch (Exception e)
                    {
                        LOG.Error("ActiveDocuments - ERROR", e);
                    }
                    try
                    {
                        uiDocument = application.OpenAndActivateDocument(modelPath, openOptions, detachedPrevious);
                    }
                    catch (Exception e1)
                    {
                        LOG.Error(e1);
                        // The open error is reported as non-fatal with the exception message, and
                        // uiDocument stays null, so the method returns false.
                        var errorEvent = new ErrorEventArgs
                        {
                            IsFatal = false,
                            CallStatus = new CallStatus("E0000009", e1.Message.ToString()),
                        };
                        EventAggregator.GetEvent<ErrorEvent>().Publish(errorEvent);
                    }
                    if (uiDocument != null)
                    {
                        BrowseBackCommand.Execute(application);
                    }
                }
            }

            return uiDocument != null;
        }

        /// <summary>
        /// Saves fromDocument as a worksharing central under the temp upgrade path, overwriting any
        /// earlier copy, and returns that path so a detach can open a real file. Any SaveAs failure
        /// propagates to OpenCentral's caller.
        /// </summary>
        private ModelPath GetTempModelPath(UIApplication application, Document fromDocument, PluginContentDTO dto, string filename)
        {
            var worksetConfiguration = new WorksetConfiguration(WorksetConfigurationOption.OpenAllWorksets);
            var openOptions = new OpenOptions
            {
                DetachFromCentralOption = DetachFromCentralOption.DetachAndPreserveWorksets,
                Audit = false,
                AllowOpeningLocalByWrongUser = true
            };
            openOptions.SetOpenWorksetsConfiguration(worksetConfiguration);

            var saveAsOptions = new SaveAsOptions { OverwriteExistingFile = true };

            var worksharingOptions = new WorksharingSaveAsOptions
            {
                SaveAsCentral = true,
                OpenWorksetsDefault = SimpleWorksetConfiguration.LastViewed,
            };
            saveAsOptions.SetWorksharingOptions(worksharingOptions);

            // Makes sure the base and version folders exist; GetTempUpgradePath with true then
            // adds the id folder.
            CreateTempUpgradePath(application);
            var modelPath = ModelPathUtils.ConvertUserVisiblePathToModelPath(PathUtils.GetTempUpgradePath(dto.Avaid, filename, true));
            fromDocument.SaveAs(modelPath, saveAsOptions);
            return modelPath;
        }

        /// <summary>
        /// Creates a local copy of the central and opens only the worksets whose names start with
        /// "O". It then closes fromDocument without saving and opens the local. Any exception,
        /// including one from closing, is logged and published as a non-fatal error and yields
        /// false.
        /// </summary>
        private bool OpenNewLocalFromModelPath(UIApplication app, ModelPath centralPath, ModelPath localPath, Document fromDocument)
        {
            var opened = false;
            try
            {
                WorksharingUtils.CreateNewLocal(centralPath, localPath);
                var worksetPreviews = WorksharingUtils.GetUserWorksetInfo(localPath);
                var opentWorksetIds = new List<WorksetId>();
                foreach (var worksetPreview in worksetPreviews)
                {
                    if (worksetPreview.Name.StartsWith("O"))
                    {
                        opentWorksetIds.Add(worksetPreview.Id);
                    }
                }
                // Starting from CloseAllWorksets means that exactly the collected ids are opened,
                // and no others.
                var worksetConfiguration = new WorksetConfiguration(WorksetConfigurationOption.CloseAllWorksets);
                worksetConfiguration.Open(opentWorksetIds);
                var openOptions = new OpenOptions();
                openOptions.SetOpenWorksetsConfiguration(worksetConfiguration);

                // Passing false discards any unsaved changes in the source document before the
                // local opens.
                fromDocument.Close(false);
                app.OpenAndActivateDocument(localPath, openOptions, false);
                opened = true;
            }
            catch (Exception e)
            {
                LOG.Error(e);
                var errorEvent = new ErrorEventArgs
                {
                    IsFatal = false,
                    CallStatus = new CallStatus("E0000009", e.Message.ToString()),
                };
                EventAggregator.GetEvent<ErrorEvent>().Publish(errorEvent);
            }
            return opened;
        }

        /// <summary>
        /// FileInfo expands a relative path to an absolute one before conversion; a malformed path
        /// string throws here.
        /// </summary>
        private static ModelPath GetWSAPIModelPath(string filepath)
        {
            var fileinfo = new FileInfo(filepath);
            return ModelPathUtils.ConvertUserVisiblePathToModelPath(fileinfo.FullName);
        }

        /// <summary>
        /// Creates the base temp folder, then a subfolder named after the running Revit version
        /// number. Each creation failure is only logged, so callers carry on even if a folder is
        /// missing.
        /// </summary>
        public static void CreateTempUpgradePath(UIApplication application)
        {
            var temppath = System.IO.Path.Combine(PathUtils.GetTempPath(), "PRIRAVIO.Revit");

            // Create Temp upgrade directory for Priravio Temp Upgrades
            if (!System.IO.Directory.Exists(temppath))
            {
                try
                {
                    System.IO.Directory.CreateDirectory(temppath);
                }
                catch (Exception e)
                {
                    LOG.Error("Failed to create addin temporary upgrade directory. ERROR ", e);
                }
            }
            // Create Revit Version directory
            var tempPathForRevitVersion = System.IO.Path.Combine(temppath, application.Application.VersionNumber);
            if (!System.IO.Directory.Exists(tempPathForRevitVersion))
            {
                try
                {
                    System.IO.Directory.CreateDirectory(tempPathForRevitVersion);
                }
                catch (Exception e)
                {
                    LOG.Error("Failed to create Revit version addin temporary upgrade directory. ERROR ", e);
                }
            }
        }
    }
}
