// Plain stand-in for the maker's RPC API utilities (namespace ArchVision.Ghost.Net.Utility): RPC names,
// the legacy-mode setting, and the RPC selection table (the RPC files the host's render appearances
// can use) with the family creation for dropped RPCs. The selection table is kept in memory and is
// filled from the local content library by ResyncSelectionTable. Lookups in it are case sensitive.
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ArchVision.Elements.Mercury.Core;
using RenveLia;

namespace ArchVision.Ghost.Net.Utility
{
    public static class RPCapiUtility
    {
        /// <summary>The legacy-mode setting of the RPC API.</summary>
        public static bool LegacyMode { get; set; }

        /// <summary>When set, the next placement recalculates the RPC's height from Z.</summary>
        public static bool CallUpdateACM { get; set; }

        public static string GetRPCName(RPC rpc)
        {
            return rpc.contentName;
        }

        public static bool IsLegacyMode()
        {
            return LegacyMode;
        }

        /// <summary>
        /// The stand-in's rule: current RPCs carry a GUID id; an id of any other form is a legacy one.
        /// </summary>
        public static bool IsLegacyRPC(string guid)
        {
            return !Guid.TryParse(guid, out _);
        }
    }

    public static class FamilyUtility
    {
        private static readonly HashSet<string> mSelectionTable = new HashSet<string>(StringComparer.Ordinal);

        public static bool IsRpcPathInSelectionTable(string path)
        {
            lock (mSelectionTable)
            {
                return mSelectionTable.Contains(path);
            }
        }

        /// <summary>
        /// Adds every RPC file of the local content library to the selection table.
        /// </summary>
        public static void ResyncSelectionTable()
        {
            lock (mSelectionTable)
            {
                mSelectionTable.UnionWith(AVUserAppClientUtility.LibraryPaths);
            }
        }

        /// <summary>
        /// Loads an RPC family named after the content into the document and returns its type, or
        /// null when the document won't load it. The stand-in keeps the RPC file where it is, so
        /// rpcPath is not changed.
        /// </summary>
        public static FamilySymbol CreateAndLoadRPCFamilyForDragAndDropFeature(UIDocument uiDocument, string name, string guid, ref string rpcPath)
        {
            Document document = uiDocument.Document;
            if (!document.LoadFamilySymbol(name + ".rfa", name, out FamilySymbol symbol))
            {
                return null;
            }
            (symbol.LookupParameter("RPC ID") ?? symbol.AddParameter("RPC ID", StorageType.String)).Set(guid);
            (symbol.LookupParameter("RPC Path") ?? symbol.AddParameter("RPC Path", StorageType.String)).Set(rpcPath);
            return symbol;
        }
    }
}
