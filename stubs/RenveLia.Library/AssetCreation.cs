// Plain stand-in for the maker's asset creation types (namespace RenveLia.Utility.AssetCreation): the
// Enscape parameters of an RPC family type, kept as plain string parameters on the type.
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace RenveLia.Utility.AssetCreation
{
    public static class RPCFamilyCreate
    {
        internal const string EnscapeAssetIdParameter = "Enscape Asset ID";
        internal const string EnscapeGUIDParameter = "Enscape GUID";

        /// <summary>
        /// Writes the RPC id as the type's Enscape asset id; changed tells whether the value differed.
        /// </summary>
        public static void UpdateEnscapeAssetIdParameter(FamilySymbol symbol, string guid, out bool changed)
        {
            Parameter parameter = symbol.LookupParameter(EnscapeAssetIdParameter) ?? symbol.AddParameter(EnscapeAssetIdParameter, StorageType.String);
            changed = parameter.AsString() != guid;
            parameter.Set(guid);
        }

        /// <summary>
        /// The type's Enscape GUID; when it has none, a new one is given to it if create is set,
        /// otherwise null is returned.
        /// </summary>
        public static string GetEnscapeGUID(FamilySymbol symbol, bool create)
        {
            Parameter parameter = symbol.LookupParameter(EnscapeGUIDParameter);
            if (!string.IsNullOrEmpty(parameter?.AsString()) || !create)
            {
                return parameter?.AsString();
            }
            parameter = parameter ?? symbol.AddParameter(EnscapeGUIDParameter, StorageType.String);
            parameter.Set(Guid.NewGuid().ToString());
            return parameter.AsString();
        }
    }

    /// <summary>
    /// What is needed to write the Enscape asset of one RPC.
    /// </summary>
    public class RpcInstanceAssetParameters
    {
        public RpcInstanceAssetParameters(string rpcId)
        {
            RpcId = rpcId;
        }

        public string RpcId { get; }

        public string EnscapeAssetPath { get; set; }

        public string EnscapeGUID { get; set; }
    }

    public class AssetTaskData
    {
        public AssetTaskData(List<RpcInstanceAssetParameters> assets)
        {
            Assets = assets;
        }

        public List<RpcInstanceAssetParameters> Assets { get; }
    }
}
