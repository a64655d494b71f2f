/*
 * Extends a directory module catalog so that each subdirectory below the starting ModulePath is
 * loaded in turn. InnerLoad walks all nested directories, points ModulePath at each one and runs
 * the base loading through Execute. Execute logs a warning and lets the walk continue when one
 * directory fails. A failure in the walk itself is logged as an error.
 */
using System;
using System.IO;
using System.Linq;
using Common.Logging;

namespace AVAIL.Infrastructure.Modularity
{
    /// <summary>
    /// Catalog are derived from DirectoryModuleCatalog and scan in to load assemblies.
    /// </summary>
    public class DirectorySubPathModuleCatalog : DirectoryModuleCatalog
    {
        private static readonly ILog LOG = LogManager.GetLogger("Avail");

        protected override void InnerLoad()
        {
            try
            {
                DirectoryInfo dirInfo = new DirectoryInfo(ModulePath);
                foreach (DirectoryInfo dir in dirInfo.GetDirectories("*.*", SearchOption.AllDirectories))
                {
                    // ModulePath is overwritten for each directory and keeps the last one
                    // afterwards. The starting directory is never passed on, because
                    // GetDirectories returns only descendants.
                    ModulePath = dir.FullName;
                    Execute();
                }
            }
            catch (Exception e)
            {
                LOG.Error("Failed to load modules at path '" + ModulePath + "'. ERROR - ", e);
            }
        }

        private void Execute()
        {
            try
            {
                base.InnerLoad();
            }
            catch (Exception e)
            {
                LOG.WarnFormat("Failed to load addins at path {0}. ERROR - {1}", ModulePath, e);
            }
        }
    }
}
