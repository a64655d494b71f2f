// Plain stand-in for the maker's RPC converter and task utilities (namespace RenveLia.Utility): the
// Enscape settings (plain static properties here), the Enscape asset folder, and the task that
// writes an asset (the stand-in creates the asset's folder).
using System;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using RenveLia.Utility.AssetCreation;

namespace RenveLia.Utility
{
    public static class RPCConverterUtility
    {
        /// <summary>The CreateEnscapeAssets setting.</summary>
        public static bool CreateEnscapeAssets { get; set; } = true;

        /// <summary>The CreateEnscapeAssetsForLegacyRPCs setting.</summary>
        public static bool CreateEnscapeAssetsForLegacyRPCs { get; set; }

        /// <summary>The folder Enscape assets are written to; none when empty.</summary>
        public static string EnscapeAssetFolder { get; set; }

        /// <summary>
        /// Enscape is loaded when one of its assemblies is loaded in this process.
        /// </summary>
        public static bool IsEnscapeLoaded()
        {
            return AppDomain.CurrentDomain.GetAssemblies().Any(a => a.GetName().Name.StartsWith("Enscape", StringComparison.OrdinalIgnoreCase));
        }

        public static bool NeedToGenerateEnscapeAsset()
        {
            return CreateEnscapeAssets;
        }

        public static bool NeedToGenerateEnscapeAssetForLegacyRPCs()
        {
            return CreateEnscapeAssetsForLegacyRPCs;
        }

        /// <summary>
        /// Creates the Enscape asset folder when one is set.
        /// </summary>
        public static void CreateEnscapeAssetFolderStructure()
        {
            if (!string.IsNullOrEmpty(EnscapeAssetFolder))
            {
                Directory.CreateDirectory(EnscapeAssetFolder);
            }
        }

        /// <summary>
        /// Throws when the Enscape asset folder setting names no existing folder.
        /// </summary>
        public static void ValidateEnscapeAssetFolderSettings()
        {
            if (string.IsNullOrEmpty(EnscapeAssetFolder) || !Directory.Exists(EnscapeAssetFolder))
            {
                throw new DirectoryNotFoundException("The Enscape asset folder does not exist: " + EnscapeAssetFolder);
            }
        }

        /// <summary>
        /// The asset's folder: the type's Enscape asset id under the asset folder; empty when either
        /// is missing.
        /// </summary>
        public static string GetEnscapeAssetPath(FamilySymbol symbol)
        {
            string assetId = symbol.LookupParameter(RPCFamilyCreate.EnscapeAssetIdParameter)?.AsString();
            if (string.IsNullOrEmpty(EnscapeAssetFolder) || string.IsNullOrEmpty(assetId))
            {
                return string.Empty;
            }
            return Path.Combine(EnscapeAssetFolder, assetId);
        }
    }

    public static class TaskHandlerUtility
    {
        public static void ExecuteTask(AssetTaskData taskData)
        {
            foreach (RpcInstanceAssetParameters asset in taskData.Assets)
            {
                Directory.CreateDirectory(asset.EnscapeAssetPath);
            }
        }
    }
}
