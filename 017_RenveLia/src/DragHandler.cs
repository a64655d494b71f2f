using System;
using System.IO;
using ArchVision.Elements.Mercury.Core;
using ArchVision.Ghost.Net.Utility;
using Autodesk.Revit.UI;
using Avail.Plugin;
using log4net;

namespace RenveLia
{
    /// <summary>
    /// Starts placement of a dragged .rpc file. The external event runs a content resync in Revit's
    /// API context when the file is missing from the selection table.
    /// </summary>
    internal class DragHandler : IDragHandler, IDisposable
    {
        private ExternalEvent mEvent;

        public DragHandler(ExternalEvent @event)
        {
            this.mEvent = @event;
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Handler for IPluginModule
        /// </summary>
        public string Publisher => "ArchVision";

        /// <summary>
        /// Checks whether the drag operation can be done.
        /// </summary>
        /// <param name="content">Content.</param>
        /// <returns>True if the drag operation can be done; otherwise false.</returns>
        public bool CanDrag(string content)
        {
            bool pathExists = IsPathValid(content);

            log.DebugFormat("Content can{0} be dragged: {1}", pathExists ? "" : "not", content);

            if (pathExists)
            {
                return true;
            }
            else
            {
                log.ErrorFormat("Error dragging RPC file. File does not exist: {0}", content);

                return false;
            }
        }

        /// <summary>
        /// Start drag operation for a given content.
        /// </summary>
        /// <param name="content">Content.</param>
        public bool Drag(string content)
        {
            log.InfoFormat("Start handling drag event for content: {0}", content);

            // The file is checked again here, so Drag also works when the caller skipped CanDrag.
            if (!CanDrag(content))
            {
                return false;
            }

            // Assign the "ExactPathName" of the dragged RPC file to the content,
            // thereby ensuring that the filename case sensitivity is aligned with
            // the file on the disk
            content = GetExactPathName(content);

            log.DebugFormat("Retrieved original filename for content: {0}", content);

            try
            {
                RPC rpc = new RPC(content);
                string rpcFileName = RPCapiUtility.GetRPCName(rpc);

                if (RPCapiUtility.IsLegacyMode())
                {
                    log.Info("RPC legacy mode: skipping the selection table check.");
                }
                else if (!FamilyUtility.IsRpcPathInSelectionTable(content))
                {
                    log.WarnFormat("RPC is missing from selection table: [id={0}, path={1}]", rpc.id, content);
                    log.Info("Attempting to resync content...");

                    // Raise only queues the resync and returns at once. The drag below goes ahead
                    // without waiting for the resync to finish.
                    mEvent.Raise();
                }

                // The order name, id, path must match the indexes DropHandler.Execute reads. An
                // array of any other length is ignored there.
                UIApplication.DoDragDrop(new object[] { rpcFileName, rpc.id, content }, new DropHandler());

                return true;
            }
            catch (Exception ex)
            {
                // Failures while reading the RPC or starting the drag are logged and reported as
                // false instead of propagating to the host.
                log.Error(ex.ToString());
            }

            return false;
        }

        /// <summary>
        /// Checks whether or not the dropped content filename is valid.
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private static bool IsPathValid(string path)
        {
            return File.Exists(path);
        }

        /// <summary>
        /// Method is used to match the dropped filename case with the actual dropped filename.
        ///
        /// Example:
        /// EXAMPLEFILE.rpc will be switched to ExampleFile.rpc to match the case
        /// in the actual filename.
        /// </summary>
        /// <param name="pathName">Path where the file will be processed.</param>
        /// <returns></returns>
        private static string GetExactPathName(string pathName)
        {
            // A path that doesn't exist is returned unchanged. This also ends the recursion if a
            // parent folder disappears.
            if (!File.Exists(pathName) && !Directory.Exists(pathName))
            {
                return pathName;
            }

            var dir = new DirectoryInfo(pathName);
            if (dir.Parent != null)
            {
                // Fixes the parent recursively, then looks up this entry's stored name. Example:
                // C:\DATA\EXAMPLEFILE.rpc becomes C:\Data\ExampleFile.rpc when the disk stores it
                // that way.
                return Path.Combine(GetExactPathName(dir.Parent.FullName), dir.Parent.GetFileSystemInfos(dir.Name)[0].Name);
            }

            // Only the root has no parent, so a drive is always upper-cased: c:\ becomes C:\.
            return dir.FullName.ToUpper();
        }

        private static readonly ILog log = LogManager.GetLogger("ArchVision");
    }
}
