/*
 * Holds the AVAIL schema name, schema Guid and project-id key, and looks up a document's project
 * id. Any exception from the lookup is logged as an error and turns into a false result.
 */
using Autodesk.Revit.DB;
using Common.Logging;
using System;

namespace Avail.RevitPlugin.UI.Helpers
{
    public static class AvailRevitSchema
    {
        public const string SCHEMA_NAME = "AVAIL";

        public static Guid SCHEMA_GUID = new Guid("AED757B9-D36E-4DE7-9AB8-11BEA02A334E");

        public const string PROJECTID = "AVAIL_PROJECT_ID";

        private static readonly ILog LOG = LogManager.GetLogger("Avail.RevitPlugin.UI");

        public static bool TryGetProjectId(Autodesk.Revit.DB.Document document, out Guid projectId)
        {
            // Setting projectId first means it is Guid.Empty whenever the lookup throws instead of
            // returning.
            projectId = Guid.Empty;
            try
            {
                return RevitProjectStorage.Get(document, PROJECTID, out projectId);
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
            return false;
        }
    }
}
