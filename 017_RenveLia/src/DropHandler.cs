using ArchVision.Ghost.Net.Utility;
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using RenveLia.Utility;
using RenveLia.Utility.AssetCreation;
using log4net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace RenveLia
{
    /// <summary>
    /// Event handler for when an RPC SVG has been dropped
    /// </summary>
    internal class DropHandler : IDropHandler
    {
        /// <summary>
        /// Executes the event for the specified document and passed data.
        /// </summary>
        /// <param name="uiDocument"></param>
        /// <param name="data"></param>
        public void Execute(UIDocument uiDocument, object data)
        {
            // Only the three-element array built by DragHandler is accepted. Other data ends the
            // drop silently.
            if (!(data is object[] arguments) || arguments.Length != 3)
            {
                return;
            }

            // A non-string element becomes null here instead of throwing.
            string name = arguments[0] as string;
            string guid = arguments[1] as string;
            string rpcPath = arguments[2] as string;

            log.InfoFormat("Start handling drop event for content: [id={0}, name=\"{1}\"]", guid, name);

            // Make sure the height from Z is calculated
            RPCapiUtility.CallUpdateACM = true;

            // rpcPath may be replaced through ref, and the updated value is what the asset step
            // uses. A null symbol ends the drop with no placement prompt.
            var createdFamilySymbol = FamilyUtility.CreateAndLoadRPCFamilyForDragAndDropFeature(uiDocument, name, guid, ref rpcPath);

            if (createdFamilySymbol == null)
            {
                return;
            }

            try
            {
                log.DebugFormat("Prompting to place RPC family: {0}", createdFamilySymbol.Name);
                // This blocks until the user finishes placing. Pressing Esc throws
                // OperationCanceledException, which is treated as a normal end.
                uiDocument.PromptForFamilyInstancePlacement(createdFamilySymbol);
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                log.DebugFormat("RPC family placement was cancelled: {0}", createdFamilySymbol.Name);
            }

            // This still runs after a cancelled placement. The instance check in
            // GenerateEnscapeAsset then decides whether an asset is built.
            if (!RPCConverterUtility.IsEnscapeLoaded())
            {
                return;
            }

            // The asset id parameter is written even when no asset is generated afterwards.
            RPCFamilyCreate.UpdateEnscapeAssetIdParameter(createdFamilySymbol, guid, out _);

            GenerateEnscapeAsset(uiDocument.Document, createdFamilySymbol, guid, rpcPath);
        }

        /// <summary>
        /// Generates the Enscape asset for the placed RPC instance.
        ///
        /// If the Enscape asset can't be created, do not fail on drag and drop event.
        /// </summary>
        /// <param name="document">Revit project.</param>
        /// <param name="createdFamilySymbol">Family type.</param>
        /// <param name="guid">Rpc id.</param>
        /// <param name="rpcPath">Path to RPC model.</param>
        private static void GenerateEnscapeAsset(Document document, FamilySymbol createdFamilySymbol, string guid, string rpcPath)
        {
            // If the Enscape asset can't be created, do not fail on drag and drop event.
            try
            {
                // A legacy RPC needs both the legacy setting and the general setting enabled.
                if (RPCapiUtility.IsLegacyRPC(guid) && !RPCConverterUtility.NeedToGenerateEnscapeAssetForLegacyRPCs())
                {
                    log.Info("Enscape asset won't be generated because CreateEnscapeAssetsForLegacyRPCs is set to false.");
                    return;
                }

                if (!RPCConverterUtility.NeedToGenerateEnscapeAsset())
                {
                    log.InfoFormat("Enscape asset won't be generated because CreateEnscapeAssets is set to false.");
                    return;
                }

                // Instances anywhere in the document count, including ones placed earlier. A
                // cancelled first placement leaves none, so no asset is built.
                bool hasFamilyInstances = new FilteredElementCollector(document)
                    .WhereElementIsNotElementType().OfType<FamilyInstance>()
                    .Any(i => i.Symbol.Id == createdFamilySymbol.Id);
                if (!hasFamilyInstances)
                {
                    return;
                }

                // All the files required by Enscape are created in their assigned folders during the plugin start (CreateEnscapeAssetFolderStructure).
                // To verify that this process occurred, the plugin checks whether the Enscape folder setting is a valid folder.
                RPCConverterUtility.ValidateEnscapeAssetFolderSettings();

                var enscapeAssetPath = RPCConverterUtility.GetEnscapeAssetPath(createdFamilySymbol);
                // An empty path skips generation. An existing folder is treated as a finished
                // asset and is never regenerated here.
                if (!string.IsNullOrEmpty(enscapeAssetPath) && !Directory.Exists(enscapeAssetPath))
                {
                    var enscapeGUID = RPCFamilyCreate.GetEnscapeGUID(createdFamilySymbol, false);
                    if (string.IsNullOrEmpty(enscapeGUID))
                    {
                        return;
                    }

                    var enscapeAssetData = new RpcInstanceAssetParameters(guid)
                    {
                        EnscapeAssetPath = enscapeAssetPath,
                        EnscapeGUID = enscapeGUID
                    };

                    TaskHandlerUtility.ExecuteTask(new AssetTaskData(new List<RpcInstanceAssetParameters>() { enscapeAssetData }));
                }
                else if (Directory.Exists(enscapeAssetPath))
                {
                    log.InfoFormat("Enscape asset already exists at '{0}'", enscapeAssetPath);
                }
            }
            catch (Exception e)
            {
                log.Error("Can't generate Enscape asset.", e);
            }
        }

        private static readonly ILog log = LogManager.GetLogger("ArchVision");
    }
}
