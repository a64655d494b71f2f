/*
 * Computes a Guid that identifies a Revit document, choosing its source by document kind: linked,
 * non-project, cloud-hosted, detached or ordinary local. The name-based cases hash a path or title
 * into a Guid, so the same text always yields the same value.
 */
using Autodesk.Revit.DB;
using Common.Logging;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using AVAIL.UI.Core.Extensions;
using Avail.RevitPlugin.UI.Extensions;

namespace Avail.RevitPlugin.UI.Helpers
{
    public static class RevitProjectStorage
    {
        private static readonly ILog LOG = LogManager.GetLogger("Priravio.RevitPlugin.UI");

        /// <summary>
        /// Accepts any arguments and reports success without storing anything.
        /// </summary>
        public static bool Update(Document document, string name, Guid projectId) => true;

        public static bool Get(Document document, string name, out Guid guid, bool create = true, Guid? projectId = null)
        {
            bool result = false;

            guid = Guid.Empty;
            // A linked document gets a Guid derived from its path or title, so the value is stable.
            if (document.IsLinked)
            {
                guid = GenerateGuid(string.IsNullOrEmpty(document.PathName) ? document.GetTitle() : document.GetPathName());
                return true;
            }

            // Non-project documents use the IFC project-level GUID, which is Guid.Empty if that
            // call throws, yet the method still returns true.
            if (!document.IsProject())
            {
                guid = document.GetIfcGuid();
                return true;
            }

            // A cloud model with no cloud path returns false, with guid left as Guid.Empty.
            if (document.IsModelInCloud)
            {
                ModelPath cloudModelPath = document.GetCloudModelPath();
                if (cloudModelPath != null)
                {
                    guid = cloudModelPath.GetModelGUID();
                    result = true;
                }
            }
            else
            {
                var path = string.IsNullOrEmpty(document.PathName) ? document.GetTitle() : document.GetPathName();

                // A detached copy hashes its central model's user-visible path when one exists,
                // and otherwise its own path or title; other local documents use CreationGUID.
                if (document.IsDetached)
                {
                    ModelPath centralPath = document.GetWorksharingCentralModelPath();
                    if (centralPath != null && !centralPath.Empty)
                        path = ModelPathUtils.ConvertModelPathToUserVisiblePath(centralPath);

                    guid = GenerateGuid(path);
                }
                else
                    guid = document.CreationGUID;

                result = true;
            }
            
            return result;
        }

        private static Guid GenerateGuid(string input)
        {
            // Takes the first 16 of the 32 SHA-256 bytes as the Guid, so equal strings map to
            // equal Guids and differently cased paths to different ones.
            var bytes = Encoding.UTF8.GetBytes(input);
            Guid guid;
            using (var md5 = SHA256.Create())
            {
                var guidBytes = new byte[16];
                Array.Copy(md5.ComputeHash(bytes), guidBytes, 16);
                guid = new Guid(guidBytes);
            }

            return guid;
        }

        public static Guid GetIfcGuid(this Document document)
        {
            var ifcGuid = Guid.Empty;
            try
            {
                // Any exception from the IFC utility or the conversion is ignored, and Guid.Empty
                // is returned.
                ifcGuid = Autodesk.Revit.DB.IFC.ExporterIFCUtils.CreateProjectLevelGUID(document, Autodesk.Revit.DB.IFC.IFCProjectLevelGUIDType.Project).FromIfcGUID();
            }
            catch (Exception )
            {
                // ignored
            }

            return ifcGuid;
        }
    }
}
