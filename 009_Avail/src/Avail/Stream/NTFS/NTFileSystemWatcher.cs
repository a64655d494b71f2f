using System;
using System.Collections.Generic;
using Avail.Stream.Infrastructure;
using Avail.Stream.Infrastructure.Configuration;
using Common.Logging;
using AVAIL.Infrastructure.Events;


namespace Avail.Stream.NTFS
{
    /// <summary>
    /// Runs one agent per configured drive and republishes their local-path events as shared-path
    /// events through EventAggregator.
    /// </summary>
    public class NTFileSystemWatcher : FileSystemWatcher
    {
        private static readonly ILog _startupLOG = LogManager.GetLogger("StreamStartup");
        private static readonly ILog _pathConverterLOG = LogManager.GetLogger("PathConversion");


        private string _serverName;
        private List<NTFileSystemWatcherAgent> Agents
        {
            get;
            set;
        }

        public NTFileSystemWatcher() : base()
        {
            // Agents are created in the constructor from configuration, so the drive list is fixed
            // for the life of the watcher.
            Agents = NTFSAgentFactory.CreateAgents();
        }

        /// <summary>
        /// Initializes the NTFileSystemWatcher based on the Stream Configuration App.Config
        /// </summary>
        public override void Init()
        {
            _startupLOG.Debug("Initializing the NTFileSystemWatcher");
           
            // Read by every handler below, so it is set before the agents' initial scans raise
            // events.
            _serverName = StreamService.GetStreamServer().DisplayName;

            // iterate through each NTFS Agent (one agent per drive)
            foreach (var item in Agents)
            {
                // item.Init() already runs the agent's initial scan; the handlers below are
                // attached before it, so creates that scan reports reach subscribers here.
                _startupLOG.DebugFormat("-Initializing NTFS Agent for drive \"{0}\"", item.GetDrive());

                // set up the OnCreate/OnModify/etc Events that will refer back to this class and the parent FileSystemWatcher class' handlers
                item.OnCreate += Agent_OnCreate;
                item.OnDelete += Agent_OnDelete;
                item.OnModify += Agent_OnModify;
                item.OnRename += Agent_OnRename;

                // init the agent
                item.Init();

                _startupLOG.DebugFormat("FINISHED initializing NTFS Agent for drive \"{0}\"", item.GetDrive());
            }

        }

        /// <summary>
        /// Starts the NTFileSystemWatcher, which starts all the associated NTFS agents (one per drive)
        /// </summary>
        public override void Start()
        {
            _startupLOG.Debug("NTFileSystemWatcher is starting...");

            // start each agent
            foreach (var item in Agents)
            {
                // Each agent runs its journal loop on its own thread and Start returns without
                // waiting. Thread.Start throws on a second call, so Start must not be repeated.
                item.Start();
            }

            _startupLOG.Debug("NTFileSystemWatcher has started.");
        }

        /// <summary>
        /// Stops all the NTFS file system watcher agents
        /// </summary>
        public override void Stop()
        {
            _startupLOG.Debug("FileSystemWatcher is stopping...");

            foreach (var item in Agents)
            {
                // Only requests cancellation; agent threads finish their current pass before
                // ending, and Stop does not wait for them.
                item.Stop();
            }
        }

        /// <summary>
        /// Adds a directory to be watched, then scans
        /// </summary>
        /// <param name="dir">The directory to add and scan</param>
        protected override void AddDirectory(IStreamDefinitionDirectory dir)
        {
            FileSystemWatcher.ScanLOG.DebugFormat("- Attempting to add/scan \"{0}\" for monitoring...", dir.ResolvedPath);

            // remove trailing '\'
            // sample: \\203.0.113.10\Music\
            string local = dir.ResolvedPath.TrimEnd('\\');

            FileSystemWatcher.ScanLOG.DebugFormat("-- Converting resolved directory \"{0}\" to a local directory...", dir.ResolvedPath);
            
            string convertedPath;

            
            // NOTE: Convert Path TO LOCAL PATH
            // sample converted path E:\Music
            if (PathConverter.TryConvertPathToLocalPath(local, out convertedPath))
            {
                // Records the local to shared mapping so the handlers can translate events under
                // this local path back to the shared path.
                PathConverter.MapLocalToResolvedPath(convertedPath, local);
                
                // gets drive letter only (e.g. E:)
                string drive = convertedPath.Split('\\')[0];      // e.g. E:

                // iterate through each Agent 
                foreach (var agent in Agents)
                {
                    // determine if we should be watching files for the driver that was returned
                    if (agent.Drive.Equals(drive, StringComparison.OrdinalIgnoreCase))
                    {
                        // The drive is the text before the first backslash, e.g. E: from E:\Music.
                        // Letters compare without regard to case; if no agent watches that drive,
                        // nothing is mapped.
                        agent.AddPath(convertedPath, dir.IncludeSubPaths);
                    }
                }
            }
            else
            {
                FileSystemWatcher.ScanLOG.ErrorFormat("-- Failed to convert resolved directory \"{0}\" to a local directory...", dir.ResolvedPath);
            }

            FileSystemWatcher.ScanLOG.DebugFormat("- Finished adding/scanning \"{0}\" for monitoring.", dir.ResolvedPath);
        }

        /// <summary>
        /// Removes a directory from the watched directories of the matching agent.
        /// </summary>
        /// <param name="dir">the directory to remove</param>
        protected override void RemoveDirectory(IStreamDefinitionDirectory dir)
        {
            // remove trailing '\'
            string local = dir.ResolvedPath.TrimEnd('\\');

            string convertedPath;
            
            // NOTE: Convert Path TO LOCAL PATH
            if (PathConverter.TryConvertPathToLocalPath(local, out convertedPath))
            {
                // Drive and subPaths must be derived the same way as in AddDirectory so the unmap
                // matches the earlier map; a failed conversion is ignored without a log.
                string drive = convertedPath.Split('\\')[0]; 

                // iterate through each agent
                foreach (var agent in Agents)
                {
                    // determine whether the ntfs agent, we want to remove the watches
                    if (agent.Drive.Equals(drive, StringComparison.OrdinalIgnoreCase))
                    {
                        agent.RemovePath(convertedPath, dir.IncludeSubPaths);
                    }
                }
            }
        }

        /// <summary>
        /// Agent handler for OnCreate
        /// </summary>
        private void Agent_OnCreate(object sender, FileSystemWatcherEventArgs args)
        {
            string path;
            // Like the rename handler, these handlers fall back to the local path when
            // conversion fails; the error is logged and the event is still published.
            if (!PathConverter.TryGetAssociatedPathFromLocalPath(_serverName, args.Path, out path))
            {
                _pathConverterLOG.ErrorFormat("Failed to get associated UNC path from path converter. LocalPath: {0}", args.Path);
                path = args.Path;
            }

            // New args are built so subscribers see the shared path instead of the local one.
            EventAggregator.GetEvent<FileSystemWatcherCreateEvent>().Publish(
                new FileSystemWatcherEventArgs(
                    args.ChangeType,
                    path, //UNC path
                    args.Name,
                    args.IsDirectory
                    )
                );
        }

        /// <summary>
        /// Agent handler for OnDelete
        /// </summary>
        private void Agent_OnDelete(object sender, FileSystemWatcherEventArgs args)
        {
            string path;
            if (!PathConverter.TryGetAssociatedPathFromLocalPath(_serverName, args.Path, out path))
            {
                _pathConverterLOG.ErrorFormat("Failed to get associated UNC path from path converter. LocalPath: {0}", args.Path);
                path = args.Path;
            }

            EventAggregator.GetEvent<FileSystemWatcherDeleteEvent>().Publish(
                new FileSystemWatcherEventArgs(
                    args.ChangeType,
                    path, //UNC path
                    args.Name,
                    args.IsDirectory
                    )
                );
        }

        /// <summary>
        /// Agent handler for OnModify
        /// </summary>
        private void Agent_OnModify(object sender, FileSystemWatcherEventArgs args)
        {
            string path;
            if (!PathConverter.TryGetAssociatedPathFromLocalPath(_serverName, args.Path, out path))
            {
                _pathConverterLOG.ErrorFormat("Failed to get associated UNC path from path converter. LocalPath: {0}", args.Path);
                path = args.Path;
            }
            EventAggregator.GetEvent<FileSystemWatcherModifyEvent>().Publish(
                new FileSystemWatcherEventArgs(
                    args.ChangeType,
                    path, //UNC path
                    args.Name,
                    args.IsDirectory
                    )
                );


        }
        
        /// <summary>
        /// Agent handler for OnRename
        /// </summary>
        private void Agent_OnRename(object sender, FileSystemWatcherRenameEventArgs args)
        {

            string path;
            if (!PathConverter.TryGetAssociatedPathFromLocalPath(_serverName, args.Path, out path))
            {
                // Falls back to the local path so a rename is still published when no shared
                // mapping exists.
                path = args.Path;
            }

            string oldPath;
            // Converted separately, since a move can leave one mapped folder for another.
            if (!PathConverter.TryGetAssociatedPathFromLocalPath(_serverName, args.OldPath, out oldPath))
            {
                oldPath = args.OldPath;
            }

            EventAggregator.GetEvent<FileSystemWatcherRenameEvent>().Publish(
                new FileSystemWatcherRenameEventArgs(
                    path, //UNC path
                    args.Name,
                    oldPath, //UNC path
                    args.OldName,
                    args.IsDirectory
                    )
                );
        }
    }
}
