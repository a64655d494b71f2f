using System;
using System.Security.Cryptography;
using System.Text;
using Autodesk.Revit.DB;
using Avail.RevitPlugin.UI.Extensions;
using AVAIL.UI.Core.Extensions;
using AVAIL.UI.Core.Utils;
using Autodesk.Revit.DB.IFC;
using Common.Logging;

namespace Avail.RevitPlugin.UI.Helpers
{
    public static class RevitProjectStorage
    {
        private static readonly ILog LOG = LogManager.GetLogger("Avail.RevitPlugin.UI");


        /// <summary>
        /// Always reports success without storing anything.
        /// </summary>
        public static bool Update(Document document, string name, Guid projectId)
        {
            return true;
        }

        /// <summary>
        /// Linked documents get an id derived from their path or title, families an IFC project
        /// id, cloud models the cloud model id, and local projects their creation id. Returns false
        /// only for a cloud model with no cloud path; name, create and projectId are not read.
        /// </summary>
        public static bool Get(Document document, string name, out Guid guid, bool create = true, Guid? projectId = null)
        {
            var result = false;
            guid = Guid.Empty;
            if (document.IsLinked)
            {
                guid = GenerateGuid(string.IsNullOrEmpty(document.PathName) ? document.GetTitle() : document.GetPathName());
                return true;
            }

            if (!document.IsProject()) // Is family
            {
                guid = GetIfcGuid(document);
                return true;
            }

            if (document.IsModelInCloud)
            {
                var cloudPath = document.GetCloudModelPath();
                if (cloudPath != null)
                {
                    guid = cloudPath.GetModelGUID();
                    return true;
                }
                return result;
            }
            guid = document.CreationGUID;
            return true;
        }

        /// <summary>
        /// The first 16 bytes of the input's SHA-256 become the Guid, so the same input always
        /// gives the same Guid.
        /// </summary>
        private static Guid GenerateGuid(string input)
        {
            var guidBytes = new byte[16];
            using (var sha = SHA256.Create())
            {
                Array.Copy(sha.ComputeHash(Encoding.UTF8.GetBytes(input)), guidBytes, 16);
            }

            return new Guid(guidBytes);
        }

        /// <summary>
        /// Returns Guid.Empty when the IFC id cannot be created or converted.
        /// </summary>
        public static Guid GetIfcGuid(Document document)
        {
            Guid guid = Guid.Empty;
            try
            {
                guid = ExporterIFCUtils.CreateProjectLevelGUID(document, IFCProjectLevelGUIDType.Project).FromIfcGUID();
            }
            catch (Exception)
            {

            }

            return guid;
        }
    }
}
