/*
 * Finds fabrication item files and places them in the active Revit document as fabrication part
 * types. GetFabricationParts unpacks a zip archive into a per-archive temp folder and lists its
 * .itm files. PlaceFabricationPart runs through the external event that Initialize sets up and
 * takes one of those paths. It gets a cached fabrication configuration, copies the item file into
 * the configuration's first item folder and loads it, then finds the matching FabricationPartType.
 * It test-creates a part in a rolled-back transaction to reject invalid dimensions, and only then
 * posts a placement request. The cached configuration in mFabricationConfiguration is shared by
 * these steps until ResetFabricationConfiguration clears it, and failures are published as
 * non-fatal error events.
 */
using AVAIL.UI.Core;
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using AVAIL.Infrastructure.Events;
using Avail.RevitPlugin.RevitExternalEventHandlers;
using Common.Logging;
using Hydrogen.Net.Core.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using AVAIL.UI.Core.Events;

namespace Avail.RevitPlugin.UI.Helpers
{
    public static class Fabrication
    {
        private static readonly ILog LOG = LogManager.GetLogger("Priravio.RevitPlugin.UI");
        /// <summary>
        /// Cached configuration, set only by GetValidFabricationConfiguration and read directly by
        /// IsValidFabricationPart, so it must be filled before that check runs.
        /// </summary>
        private static FabricationConfiguration mFabricationConfiguration;
        public static ExternalEventHandler<string> PlaceFabricationPartHandler { get; set; }
        public static ExternalEvent PlaceFabricationPartEvent { get; set; }

        /// <summary>
        /// Both properties stay null until this runs, so it must precede any use of
        /// PlaceFabricationPartEvent.
        /// </summary>
        public static void Initialize()
        {
            PlaceFabricationPartHandler = new ExternalEventHandler<string>(PlaceFabricationPart);
            PlaceFabricationPartEvent = ExternalEvent.Create(PlaceFabricationPartHandler);
        }

        /// <summary>
        /// Lists every .itm file anywhere under the folder the archive was unpacked into, matched
        /// case-insensitively so that "Bend.ITM" also counts.
        /// </summary>
        public static IEnumerable<string> GetFabricationParts(string filepath)
        {
            return Directory.GetFileSystemEntries(ExtractFabricationService(filepath), "*", SearchOption.AllDirectories)
                .Where(x => Path.GetExtension(x).Equals(".itm", StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// Dropping the cache makes the next GetValidFabricationConfiguration call read and
        /// validate the document's configuration again.
        /// </summary>
        public static void ResetFabricationConfiguration()
        {
            mFabricationConfiguration = null;
        }

        public static void PlaceFabricationPart(UIApplication application, string pathToFile)
        {
            // Blank paths are ignored silently, without an error event.
            if (string.IsNullOrWhiteSpace(pathToFile))
                return;
            try
            {
                ElementType elementToPlace = null;

                // The type lookup loads item files into the configuration, and committing keeps
                // those changes; this step uses RevitApp.UIApplication rather than the application
                // argument.
                using (var transaction = new Transaction(RevitApp.UIApplication.ActiveUIDocument.Document, 
                    "PRIRAVIO Retrieve Fabrication Type"))
                {
                    transaction.Start();
                    elementToPlace = GetFabricationPartTypeForPlacement(RevitApp.UIApplication, pathToFile);
                    transaction.Commit();
                }
                // Short-circuiting matters here: IsValidFabricationPart reads
                // mFabricationConfiguration, which is non-null whenever a type was found, because
                // the lookup returns null when the configuration is null.
                if (elementToPlace != null && IsValidFabricationPart(application, pathToFile))
                {
                    RevitApp.UIApplication.ActiveUIDocument.PostRequestForElementTypePlacement(elementToPlace);
                }
            }
            catch (Exception exception)
            {
                // Any exception, including Revit API failures inside the transaction, is reported
                // as a non-fatal error carrying the exception message, then logged.
                var errorArgs = new AvailEvents.ErrorEventArgs
                {
                    IsFatal = false,
                    CallStatus = new CallStatus("E0000009", exception.Message)
                };
                EventAggregator.GetEvent<AvailEvents.ErrorEvent>().Publish(errorArgs);
                LOG.Error(exception);
            }
        }

        public static ElementType GetFabricationPartTypeForPlacement(UIApplication application, string pathToFile)
        {
            // A null configuration, or an item file that can't be found after copying, means
            // nothing can be placed, so the method returns null.
            FabricationConfiguration configuration = GetValidFabricationConfiguration(application);
            if (configuration == null || !LoadFabricationItemIntoConfiguration(configuration, pathToFile))
                return null;

            // Matches types whose family name appears anywhere in the lower-cased file name, and
            // the first match wins; for "Elbow90.itm", families named "Elbow90" and "Elbow" both
            // match, and whichever the collector yields first is returned.
            var elementToPlace =
                from ElementType elementType in new FilteredElementCollector(application.ActiveUIDocument.Document)
                        .OfClass(typeof(FabricationPartType))
                        .WhereElementIsElementType()
                where System.IO.Path.GetFileName(pathToFile).ToLower().Contains(elementType.FamilyName.ToLower())
                select elementType;

            return elementToPlace.FirstOrDefault();
        }

        public static void CopyFileToConfiguration(FabricationConfiguration currentConfiguration, string filePath)
        {
            // A missing source file is skipped quietly, and the later item-file lookup then
            // decides whether anything can be placed.
            if (!File.Exists(filePath))
                return;

            //Reload Current Fabrication Configuration
            currentConfiguration.ReloadConfiguration();

            //Set the default destination path
            var currentConfigDirectory = currentConfiguration.GetFabricationConfigurationInfo().Path;

            // When the configuration reports no folder, the path is taken from the installed
            // configuration whose name matches case-insensitively.
            if (string.IsNullOrWhiteSpace(currentConfigDirectory))
            {
                currentConfigDirectory = FabricationConfigurationInfo.GetAllFabricationConfigurations()
                    .FirstOrDefault(configInfo =>
                        configInfo.Name.Equals(currentConfiguration.Name, StringComparison.InvariantCultureIgnoreCase))
                    .Path;
            }

            // Example: folder C:\Config, first item folder "Ducts" and source D:\parts\Bend.itm
            // give C:\Config\Ducts\Bend.itm; only the first item folder ever receives files.
            var destinationPath = Path.Combine(currentConfigDirectory, 
                currentConfiguration.GetItemFolders()[0].Name,
                Path.GetFileName(filePath));

            // File.Copy does not overwrite, so an existing file of the same name throws and is
            // ignored; only newly copied paths are recorded in RevitApp.CopiedFabricationParts.
            try
            {
                File.Copy(filePath, destinationPath);
                RevitApp.CopiedFabricationParts.Add(destinationPath);
            }
                
            catch
            {
                // ignored
            }
        }

        public static FabricationConfiguration GetValidFabricationConfiguration(UIApplication application)
        {
            // Only a call that finds the cache empty does this work; later calls return the cached
            // configuration without checking the document again.
            if (mFabricationConfiguration is null)
            {
                FabricationConfiguration configuration = FabricationConfiguration
                    .GetFabricationConfiguration(application.ActiveUIDocument.Document);

                if (!configuration.HasValidConfiguration())
                {
                    
                    // An invalid configuration is replaced by the first installed one whose name
                    // contains "Revit MEP Imperial Content", or failing that by the first
                    // installed configuration.
                    configuration.SetConfiguration(
                        FabricationConfigurationInfo.GetAllFabricationConfigurations().FirstOrDefault(
                            configInfo => configInfo.Name.Contains("Revit MEP Imperial Content")) ??
                        FabricationConfigurationInfo.GetAllFabricationConfigurations()[0]);
                }
                
                try
                {
                    // The configuration is cached only after this reload succeeds, or after a swap
                    // in the catch block.
                    configuration.ReloadConfiguration();
                    mFabricationConfiguration = configuration;
                }
                catch (Exception ex)
                {
                    // A swappable configuration is set to the same fallback and cached without
                    // another reload; otherwise nothing is cached, the user is asked to remove
                    // fabrication parts, null is returned and the next call tries again.
                    if (configuration.CanBeSwapped())
                    {
                        configuration.SetConfiguration(
                            FabricationConfigurationInfo.GetAllFabricationConfigurations().FirstOrDefault(
                                configInfo => configInfo.Name.Contains("Revit MEP Imperial Content")) ??
                            FabricationConfigurationInfo.GetAllFabricationConfigurations()[0]);

                        mFabricationConfiguration = configuration;

                    }
                    else
                    {
                        var errorArgs = new AvailEvents.ErrorEventArgs
                        {
                            IsFatal = false,
                            CallStatus = new CallStatus("E0000009",
                                "The " + configuration.Name + " configuration couldn't be loaded or swapped." +
                                Environment.NewLine + "Please delete all fabrication parts from the document and try again.")
                        };
                        EventAggregator.GetEvent<AvailEvents.ErrorEvent>().Publish(errorArgs);
                        LOG.Error(ex);
                    }
                }
            }
            return mFabricationConfiguration;
        }

        private static bool LoadFabricationItemIntoConfiguration(FabricationConfiguration configuration, string pathToFile)
        {
            // Copying first places the item file in the first item folder, which is where the
            // lookup below searches.
            CopyFileToConfiguration(configuration, pathToFile);

            // The item is matched by its identifier containing the lower-cased file name, so an
            // identifier that includes "bend.itm" in any case matches Bend.itm.
            FabricationItemFile fabricationItemFile = configuration.GetItemFolders()[0].GetItemFiles()
                .FirstOrDefault(item => item.Identifier.ToLower().Contains(Path.GetFileName(pathToFile).ToLower()));

            if (fabricationItemFile is null)
                return false;

            // The single item is loaded and the configuration reloaded before the caller searches
            // the document for the matching part type.
            configuration.LoadItemFiles(new List<FabricationItemFile>(){ fabricationItemFile });
            configuration.ReloadConfiguration();
            return true;
        }

        private static bool IsValidFabricationPart(UIApplication application, string pathToFile)
        {
            // This transaction only hosts a trial part and is never committed.
            using (var transaction = new Transaction(application.ActiveUIDocument.Document, 
                "PRIRAVIO Checking Dimension Unit"))
            {
                transaction.Start();
                FabricationItemFile fabricationItemFile = mFabricationConfiguration.GetAllLoadedItemFiles()
                    .FirstOrDefault(item => item.Identifier.ToLower().Contains(System.IO.Path.GetFileName(pathToFile).ToLower()));

                // Returning here leaves the started transaction to be disposed without a commit,
                // which rolls it back.
                if (fabricationItemFile is null)
                    return false;
                try
                {
                    // A trial part created on no level exposes the item's ValidationStatus.
                    var fabrication = FabricationPart.Create(application.ActiveUIDocument.Document,
                        fabricationItemFile,
                        ElementId.InvalidElementId);

                    if (fabrication.ValidationStatus == Autodesk.Revit.DB.Fabrication.ValidationStatus.DimensionInvalid)
                    {
                        var errorArgs = new AvailEvents.ErrorEventArgs
                        {
                            IsFatal = false,
                            CallStatus = new CallStatus("E0000009",
                                "The part with id " + fabricationItemFile.Identifier + " cannot be placed, because it has an invalid dimension")
                        };
                        EventAggregator.GetEvent<AvailEvents.ErrorEvent>().Publish(errorArgs);
                        return false;
                    }
                }
                catch (Autodesk.Revit.Exceptions.ArgumentException)
                {
                    // Revit's ArgumentException from Create is reported as unsupported content and
                    // is not logged.
                    var errorArgs = new AvailEvents.ErrorEventArgs
                    {
                        IsFatal = false,
                        CallStatus = new CallStatus("E0000009",
                            "This content is not currently supported")
                    };
                    EventAggregator.GetEvent<AvailEvents.ErrorEvent>().Publish(errorArgs);
                    return false;
                }
                finally
                {
                    // The rollback removes the trial part on every path through the try, whether
                    // the check passed or failed.
                    transaction.RollBack();
                }
                return true;
            }
        }

        /// <summary>
        /// Returns an empty string when the archive is missing, or when reading TMP, creating the
        /// folder or unpacking throws.
        /// </summary>
        private static string ExtractFabricationService(string filepath)
        {
            if (!File.Exists(filepath))
                return string.Empty;
            try
            {
                // Example: D:\parts\Ducts.zip unpacks to <user
                // TMP>\PRIRAVIOFabricationService\Ducts; TMP is read from the user-level
                // environment only.
                var tmpDirectory = Path.Combine(Environment.GetEnvironmentVariable("TMP", EnvironmentVariableTarget.User),
                    "PRIRAVIOFabricationService", Path.GetFileNameWithoutExtension(filepath));
                // Extraction happens only when the folder is absent, so a later archive with the
                // same name reuses the old contents.
                if (!Directory.Exists(tmpDirectory))
                {
                    Directory.CreateDirectory(tmpDirectory);
                    ZipFile.ExtractToDirectory(filepath, tmpDirectory);
                }
                return tmpDirectory;
            }
            catch
            {
                return string.Empty;
            }
        }
    }
}
