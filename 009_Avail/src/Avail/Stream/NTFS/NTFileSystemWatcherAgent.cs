using System.IO;
using System.Threading;
using Avail.Stream.Infrastructure;
using Avail.Stream.Infrastructure.Configuration;
using Common.Logging;

namespace Avail.Stream.NTFS
{
    /// <summary>
    /// Watches a volume's USN (Update Sequence Number) Journal
    /// </summary>
    internal class NTFileSystemWatcherAgent
    {
        private static readonly ILog StartupLOG = LogManager.GetLogger("StreamStartup");
        private static readonly ILog ScanLOG = LogManager.GetLogger("Scanner");

        //Scanner classses which initial scan and create file/folder objects that are mapped within the Cache
        public INTFSChangeLogReader ChangeLogReader
        {
            get;
            private set;
        }

        public IMappable Map
        {
            get;
            private set;
        }

        public INTFSScanner Scanner
        {
            get;
            private set;
        }

        //Drive that the program is watching for changess
        public string Drive
        {
            get;
            private set;
        }

        //Thread to watch NTFS Changelog Journal
        private CancellationTokenSource mTokenSource;
        private CancellationToken mToken;
        private Thread mThread;
        
        // Exposed Delegates/eventHandlers that will raise respective methods when
        public event FileSystemWatcherEventHandler OnCreate;

        public event FileSystemWatcherEventHandler OnDelete;

        public event FileSystemWatcherEventHandler OnModify;

        public event FileSystemWatcherRenameEventHandler OnRename;
        /// <summary>
        /// Serialises journal reads with AddPath and RemovePath.
        /// </summary>
        readonly object mLocker = new object();

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="map">Mapping Class</param>
        /// <param name="reader">Used to read the NTFS changelog journal</param>
        /// <param name="scanner"></param>
        /// <param name="drive"></param>
        public NTFileSystemWatcherAgent(IMappable map, INTFSChangeLogReader reader, INTFSScanner scanner, string drive)
        {
            // create the directory map cache
            Map = map;
            
            // setup the usn journal read
            ChangeLogReader = reader;
            
            // setup the scanner
            Scanner = scanner;
            
            // drive to watch
            Drive = drive;

            // The thread is created once here, so an agent can be started only once; cancelling
            // the token ends the loop after its current pass.
            mTokenSource = new CancellationTokenSource();
            mThread = new Thread(Run);
            mToken = mTokenSource.Token;
        }

        /// <summary>
        /// Initializes
        /// </summary>
        public void Init()
        {
            // initialize the NTFS drive scanner by constructing all of the cache items for directories
            Scanner.Init();
            
            // initializes the NTFS change log reader based on the drive letter
            ChangeLogReader.Init();

            // We create delegates to be called upon events within the NTFSChange
            // reader to help cascade events up from the Agent to the File system watcher.
            Scanner.OnCreate += Scanner_OnCreate;
            
            ChangeLogReader.OnCreate += ChangeLogReader_OnCreate;
            ChangeLogReader.OnDelete += ChangeLogReader_OnDelete;
            ChangeLogReader.OnModify += ChangeLogReader_OnModify;
            ChangeLogReader.OnRename += ChangeLogReader_OnRename;

            // Scan runs after the handlers are attached so creates it finds reach this agent's
            // OnCreate.
            Scanner.Scan();
        }

        /// <summary>
        /// Start the Agent thread
        /// </summary>
        public void Start()
        {
            mThread.Start();
        }

        /// <summary>
        /// Stops the thread monitoring the ChangeLog Journal
        /// </summary>
        public void Stop()
        {
            StartupLOG.DebugFormat("NTFS Agent for drive \"{0}\" is stopping...", Drive);
            // Does not join the thread; the loop exits at its next check, after any sleep and read
            // already under way.
            mTokenSource.Cancel();

            ChangeLogReader.OnCreate -= ChangeLogReader_OnCreate;
            ChangeLogReader.OnDelete -= ChangeLogReader_OnDelete;
            ChangeLogReader.OnModify -= ChangeLogReader_OnModify;
            ChangeLogReader.OnRename -= ChangeLogReader_OnRename;

            Scanner.OnCreate -= Scanner_OnCreate;
        }

        /// <summary>
        /// Loop that monitors the NTFS Change Log
        /// </summary>
        private void Run()
        {
            StartupLOG.DebugFormat("-NTFS Agent for drive \"{0}\" has started.",  Drive);

            while (!mToken.IsCancellationRequested)
            {
                // Polls the journal about every 300 ms plus the time each read takes. The sleep is
                // outside the lock, so AddPath and RemovePath get it between passes.
                Thread.Sleep(300);

                // The lock is held across the read, so AddPath and RemovePath never change the map
                // while the journal is read.
                lock (mLocker)
                {
                    ChangeLogReader.Read();
                }
            }

            StartupLOG.DebugFormat("-Cancellation requested for NTFS Agent ({0}). Agent has stopped monitoring for changes", Drive);
        }

        /// <summary>
        /// Adds a directory to be watched and scans the directory
        /// </summary>
        /// <param name="localPath">The directory</param>
        public void AddPath(string localPath, bool subPaths)
        {
            // The folder is mapped before it is scanned, and both happen under the lock so the
            // journal loop cannot read in between.
            lock (mLocker)
            {
                // maps the directory by addding it to the directory cache in the Agent
                Map.MapDirectory(localPath, subPaths);

                // scans the the directory
                ScanLOG.DebugFormat("-- Scanning local directory \"{0}\"...", localPath);

                // A missing folder is still mapped above; only the scan is skipped.
                if (Directory.Exists(localPath))
                {
                    Scanner.ScanFolderCreate(localPath, subPaths);

                    ScanLOG.DebugFormat("-- Finished Scanning local directory \"{0}\".", localPath);
                }
                else
                {
                    ScanLOG.ErrorFormat("-- Scan Failed: Local directory does not exist \"{0}\"", localPath);
                }
            }
        }

        /// <summary>
        /// Removes a directory to be watched by the FSW... does NOT trigger a FSW event.
        /// </summary>
        /// <param name="localPath">the directory</param>
        public void RemovePath(string localPath, bool subPaths)
        {
            // Only watch counts are lowered; no delete events are raised for the folder.
            lock (mLocker)
            {
                Map.UnMapDirectory(localPath, subPaths);
            }
        }

        /// <summary>
        /// Gets the drive this agent is watching
        /// </summary>
        public string GetDrive()
        {
            return Drive;
        }

        // ChangeLogReader Handlers
        private void ChangeLogReader_OnCreate(object sender, FileSystemWatcherEventArgs args)
        {
            // Events are re-raised with the agent as sender; with no subscriber they are dropped.
            OnCreate?.Invoke(this, args);
        }

        private void ChangeLogReader_OnDelete(object sender, FileSystemWatcherEventArgs args)
        {
            OnDelete?.Invoke(this, args);
        }

        private void ChangeLogReader_OnModify(object sender, FileSystemWatcherEventArgs args)
        {
            OnModify?.Invoke(this, args);
        }

        private void ChangeLogReader_OnRename(object sender, FileSystemWatcherRenameEventArgs args)
        {
            OnRename?.Invoke(this, args);
        }

        // NTFSScanner Handlers
        private void Scanner_OnCreate(object sender, FileSystemWatcherEventArgs args)
        {
            OnCreate?.Invoke(this, args);
        }

        private void Scanner_OnDelete(object sender, FileSystemWatcherEventArgs args)
        {
            OnDelete?.Invoke(this, args);
        }

    }
}//end namespace
