/*
 * Runs a background sync cycle as a state machine and moves data in both directions through BITS
 * jobs. StartService requests INIT, which builds the timers and loads registered users. The
 * startup timer then requests ENUMJOBS, which resumes or finishes any pending DcsJob, or goes to
 * ACTIVE, whose timer requests REGISTRATION. From there the cycle runs RECEIVEBEGIN and
 * TRANSMITBEGIN, where new segments are written to a .dcs file, uploaded with a BITS upload job
 * and recorded as a DcsJob row. BITS notifications then drive TRANSMITEND or RECEIVEEND, or ERROR,
 * each of which returns to STARTUP. Every handler shares mCurrentJob, mUsers and mAccountId, so a
 * cycle works on one current BITS job at a time.
 */
using Avail.Sync.DataStore;
using Avail.Sync.DataStore.RefData;
using Avail.Sync.DataStore.RefTable;
using Common.Logging;
using SharpBits.Base;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Timers;
using JobState = SharpBits.Base.JobState;


namespace Avail.Sync.Packaging
{
    public class PackageController : IPackager, IDisposable
    {


        private static readonly ILog LOG = LogManager.GetLogger("Avail.Sync");
        private static readonly ILog LOG_StateMachine = LogManager.GetLogger("Avail.Sync.PackageController.StateMachine");
        private const string component = "PackageController";
        private const string BUILD_TRANSMIT_ERROR = "BuildTransmitError";

        /// <summary>
        /// Requests REGISTRATION on each tick while enabled; it is replaced by Initialize on every
        /// INIT and enabled only in StateChangeActive.
        /// </summary>
        private Timer mActiveTimer;
        /// <summary>
        /// Requests ENUMJOBS on each tick while enabled; it is replaced by Initialize on every INIT
        /// and enabled only in StateChangeStartup.
        /// </summary>
        private Timer mStartupTimer;
        /// <summary>
        /// Logs the state machine's current state name on each tick; it is built once in the
        /// constructor and never replaced.
        /// </summary>
        private Timer mCurrentStateMachineTimer;
        private BitsManager mgr;
        /// <summary>
        /// The one BITS job the cycle is working on. It is set by CreateBitsJob or adopted in
        /// HandleEnumJobs, and read by the transmit, receive, error and notification handlers.
        /// </summary>
        private BitsJob mCurrentJob;
        private IStateMachine stateMachine;

        /// <summary>
        /// Milliseconds between startup ticks; the constructor fixes it at 500.
        /// </summary>
        private long mStartupInterval;
        /// <summary>
        /// Milliseconds between active ticks, checked in the constructor to lie within MIN_INTERVAL
        /// and MAX_INTERVAL.
        /// </summary>
        private long mActiveInterval;
        private long mWriteCurrentStateIntervalInMinutes;
        /// <summary>
        /// User ids known to the packager, with no exact duplicates. HandleInit fills it from the
        /// database and HandlRegistration adds to it. A non-empty list leads to RECEIVEBEGIN, and
        /// BuildTransmit uses it to select segments.
        /// </summary>
        private List<string> mUsers;

        /// <summary>
        /// Account id looked up from the first unpacked segment and then reused for every later
        /// segment this instance unpacks.
        /// </summary>
        private Guid? mAccountId;
        private bool mDisposed;
        private int mRestartAttempts = 0;
        private const int MAX_RESTARTS = 2;
        private const int MILLISECONDS_IN_SECONDS = 1000;
        /// <summary>
        /// Upper bound in milliseconds for the active interval; MIN_INTERVAL below is the lower
        /// bound.
        /// </summary>
        private const long MAX_INTERVAL = 60000;
        private const long MIN_INTERVAL = 1000;
        private const long MIN_CURRENT_STATE_LOG_INTERVAL = 1;

        private const bool BITS_DOES_NOT_KNOW_ABOUT_JOB = false; //example log message: BITS is not aware of Job.'bits_job_id'

        /// <summary>
        /// Private backing events for the explicit IPackager event accessors further down.
        /// </summary>
        private event JobCompletedHandler JobCompleted;
        private event JobUpdatedHandler JobUpdated;
        private event UnhandledExceptionHandler UnhandledException;

        /// <summary>
        /// Must be set before UnpackFile reads its first segment, because the account id lookup
        /// goes through it while mAccountId is still empty.
        /// </summary>
        public AVAIL.Infrastructure.Interfaces.Services.IMasterService MasterService { get; set; }

        /// <summary>
        /// Uses a 1000 ms active interval, the lowest accepted, and logs the state once per minute.
        /// </summary>
        public PackageController() : this(MILLISECONDS_IN_SECONDS, 1)
        {
        }

        public PackageController(Int32 interval, Int32 currentStateIntervalInMinutes) : this(Convert.ToInt64(interval),
            Convert.ToInt64(currentStateIntervalInMinutes))
        {
        }

        /// <summary>
        /// Copied to both timers' AutoReset by Initialize, so StartService sets it before
        /// requesting INIT. When true, an idle TRANSMITBEGIN goes back to STARTUP.
        /// </summary>
        private bool mAutoReset = true;

        public PackageController(Int64 interval, Int64 currentStateIntervalInMinutes)
        {
            // Both bounds are inclusive, so 1000 and 60000 pass while 999 or 60001 throw
            // ArgumentException before any BITS or timer objects exist.
            if (interval > MAX_INTERVAL || interval < MIN_INTERVAL)
            {
                throw new ArgumentException(string.Format("Interval value is outside of boundaries. Must be between {0} and {1}.", Convert.ToString(MIN_INTERVAL), Convert.ToString(MAX_INTERVAL)), "interval");
            }

            // Integer division gives 1000 / 2 = 500 ms.
            mStartupInterval = MILLISECONDS_IN_SECONDS / 2;
            mActiveInterval = interval;

            mWriteCurrentStateIntervalInMinutes = currentStateIntervalInMinutes;

            mgr = new BitsManager();

            // BITS notifications arrive through these handlers. Only the error, transferred and
            // modified handlers act on them, and CreateBitsJob subscribes each new job to exactly
            // those three kinds.
            mgr.OnInterfaceError += new EventHandler<BitsInterfaceNotificationEventArgs>(mgr_OnInterfaceError);
            mgr.OnJobAdded += new EventHandler<NotificationEventArgs>(mgr_OnJobAdded);
            mgr.OnJobError += new EventHandler<ErrorNotificationEventArgs>(mgr_OnJobError);
            mgr.OnJobModified += new EventHandler<NotificationEventArgs>(mgr_OnJobModified);
            mgr.OnJobRemoved += new EventHandler<NotificationEventArgs>(mgr_OnJobRemoved);
            mgr.OnJobTransferred += new EventHandler<NotificationEventArgs>(mgr_OnJobTransferred);

            stateMachine = new StateMachinePackager();
            // Every completed transition lands in OnTransition, which runs the handler for the new
            // state; a failed transition is only logged.
            stateMachine.TransitionComplete += new TransitionCompleteHandler(OnTransition);
            stateMachine.TransitionFailed += new TransitionFailedHandler(OnTransitionFailed);

            // Converts minutes to milliseconds, so the default of 1 gives 60000 ms.
            mCurrentStateMachineTimer = new Timer(TimeSpan.FromMinutes(mWriteCurrentStateIntervalInMinutes).TotalMilliseconds);
            mCurrentStateMachineTimer.Elapsed += new ElapsedEventHandler(MCurrentStateMachineTimer_Elapsed);
            mCurrentStateMachineTimer.AutoReset = true;
        }

        /// <summary>
        /// Only writes a log line and does not change any state.
        /// </summary>
        private void MCurrentStateMachineTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (stateMachine != null && stateMachine.Current != null)
            {
                LOG.Info($"StateMachine current state '{stateMachine.Current.Name}'");
            }
            else
            {
                LOG.Info("stateMachine or current state is null");
            }
        }


        /// <summary>
        /// Passes false, so only the disposed flag is set and no timer is touched from the
        /// finalizer thread.
        /// </summary>
        ~PackageController()
        {
            Dispose(false);
        }

        /// <summary>
        /// Keeps the same list instance when one exists, so any reference already taken to mUsers
        /// stays valid after a restart.
        /// </summary>
        private void ResetUsers()
        {
            LOG.Debug("ResetUsers...");
            if (mUsers != null)
            {
                LOG.Debug("Clearing users...");
                mUsers.Clear();
            }
            else
            {
                mUsers = new List<string>();
            }
        }

        /// <summary>
        /// Runs on every INIT. Old timers are disposed and unhooked before new ones are made, so a
        /// repeated StartService does not leave extra Elapsed handlers firing. Both new timers
        /// start disabled.
        /// </summary>
        private void Initialize()
        {
            LOG.Debug("Initializing...");
            ResetUsers();

            if (mActiveTimer != null)
            {
                mActiveTimer.Dispose();
                mActiveTimer.Elapsed -= Active;
                mActiveTimer = null;
            }

            if (mStartupTimer != null)
            {
                mStartupTimer.Dispose();
                mStartupTimer.Elapsed -= Startup;
                mStartupTimer = null;
            }

            mStartupTimer = new Timer(mStartupInterval);
            mStartupTimer.Elapsed += Startup;
            mStartupTimer.AutoReset = mAutoReset;


            mActiveTimer = new Timer(mActiveInterval);
            mActiveTimer.Elapsed += Active;
            mActiveTimer.AutoReset = mAutoReset;
        }

        /// <summary>
        /// Dispatches on the new state's name. A name not listed here completes the transition
        /// without running any handler. The previous state is logged as "none" when the machine has
        /// no source state.
        /// </summary>
        private void OnTransition(object sender, string newState)
        {
            var previousState = stateMachine.TransitionSourceState != null ? stateMachine.TransitionSourceState.Name : "none";

            LOG.DebugFormat("OnTransition NewState: '{0}'. PreviousState: '{1}'", newState, previousState);

            switch (newState)
            {
                case "Init":
                    StateChangeInit();
                    break;
                case "Startup":
                    StateChangeStartup();
                    break;
                case "EnumJobs":
                    StateChangeEnumJobs();
                    break;
                case "Active":
                    StateChangeActive();
                    break;
                case "Registration":
                    StateChangeRegistration();
                    break;
                case "ReceiveBegin":
                    StateChangeReceiveBegin();
                    break;
                case "Receiving":
                    StateChangeReceiving();
                    break;
                case "ReceiveEnd":
                    StateChangeReceiveEnd();
                    break;
                case "TransmitBegin":
                    StateChangeTransmitBegin();
                    break;
                case "Transmitting":
                    StateChangeTransmitting();
                    break;
                case "TransmitEnd":
                    StateChangeTransmitEnd();
                    break;
                case "Shutdown":
                    StateChangeShutdown();
                    break;
                case "Error":
                    StateChangeError();
                    break;
            }
        }

        /// <summary>
        /// Only logs the reason; the machine stays in whatever state it was in, and no timer is
        /// re-enabled here.
        /// </summary>
        private void OnTransitionFailed(object source, string reason)
        {
            LOG.Error(reason);
        }

        /// <summary>
        /// Idempotent through mDisposed. Only the deterministic path disables the timers, the
        /// state-logging timer included.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!mDisposed)
            {
                if (disposing)
                {
                    DisableAllTimers();
                }
                mDisposed = true;
            }
        }

        /// <summary>
        /// Deterministically disposes of resources
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Handles the status changes if the current status is Init.
        /// </summary>
        public void StateChangeInit()
        {
            HandleInit();
        }

        /// <summary>
        /// Handles the status changes if the current status is Shutdown.
        /// </summary>
        private void StateChangeShutdown()
        {
            DisableTimers();
            HandleShutdown();
        }

        /// <summary>
        /// Handles the status changes if the current status is Startup.
        /// </summary>
        private void StateChangeStartup()
        {
            // Locking on the timer throws if INIT has not yet created it, so STARTUP must follow
            // INIT.
            lock (mStartupTimer)
            {
                mStartupTimer.Enabled = true;
            }
        }


        /// <summary>
        /// Handles the status changes if the current status is EnumJobs.
        /// </summary>
        private void StateChangeEnumJobs()
        {
            // Stops further ENUMJOBS requests while this one is handled; STARTUP enables the timer
            // again.
            DisableStartupTimer();
            HandleEnumJobs();

        }


        /// <summary>
        /// Handles the status changes if the current status is Active.
        /// </summary>
        private void StateChangeActive()
        {
            // Locking on the timer throws if INIT has not yet created it, so ACTIVE must follow
            // INIT.
            lock (mActiveTimer)
            {
                mActiveTimer.Enabled = true;
            }

        }


        /// <summary>
        /// Handles the status changes if the current status is Error.
        /// </summary>
        private void StateChangeError()
        {
            HandleError();
        }

        private void StateChangeTransmitBegin()
        {
            HandleTransmitBegin();
        }

        private void StateChangeTransmitting()
        {
            HandleTransmitting();
        }

        private void StateChangeTransmitEnd()
        {
            HandleTransmitEnd();
        }

        private void StateChangeReceiveBegin()
        {
            HandleReceiveBegin();
        }

        private void StateChangeReceiving()
        {
            HandleReceiving();
        }

        private void StateChangeReceiveEnd()
        {
            HandleReceiveEnd();
        }

        private void StateChangeRegistration()
        {
            // Stops further REGISTRATION requests from the timer until StateChangeActive enables
            // it again at the next ACTIVE.
            DisableActiveTimer();
            HandlRegistration();
        }

        /// <summary>
        /// Does nothing before Init has made both timers. The lock object changes whenever
        /// Initialize replaces a timer.
        /// </summary>
        private void DisableTimers()
        {
            if (mActiveTimer != null && mStartupTimer != null)
            {
                DisableActiveTimer();
                DisableStartupTimer();
            }
        }

        private void DisableAllTimers()
        {
            DisableTimers();
            // This timer exists from the constructor, so unlike the other two it can be locked
            // before INIT.
            lock (mCurrentStateMachineTimer)
            {
                mCurrentStateMachineTimer.Enabled = false;
            }
        }

        private void DisableActiveTimer()
        {
            lock (mActiveTimer)
            {
                mActiveTimer.Enabled = false;
            }
        }

        private void DisableStartupTimer()
        {
            lock (mStartupTimer)
            {
                mStartupTimer.Enabled = false;
            }
        }

        /// <summary>
        /// Uses exact string equality, so "abc" and "ABC" are both kept, unlike the
        /// case-insensitive database check in HandlRegistration.
        /// </summary>
        private void AddUser(string userId)
        {
            if (!mUsers.Contains(userId))
            {
                mUsers.Add(userId);
            }
        }

        /// <summary>
        /// Loads the registered users.
        /// </summary>
        private void HandleInit()
        {
            // Timers must exist before STARTUP enables the startup timer, so Initialize runs
            // first.
            Initialize();
            using (var context = new DataSyncContext())
            {
                foreach (var ra in context.RegisteredApplications)
                {
                    AddUser(ra.UserID);
                }
            }
            stateMachine.Transition(StateMachine.STARTUP.ToString());
        }

        private void HandleShutdown()
        {
            Dispose();
        }



        /// <summary>
        /// Handles the EnumJobs state.
        /// </summary>
        private void HandleEnumJobs()
        {
            // Enumerates BITS jobs before mgr.Jobs is looked up below.
            mgr.EnumJobs();
            var jobId = Guid.Empty;
            var nextState = string.Empty;
            BitsJob jobAssignment = null;

            //determine if we know about this job.  don't use the one that BITS says is there
            using (var context = new DataSyncContext())
            {

                // Picks the oldest DcsJob not marked Completed, so pending jobs are handled one
                // per pass in creation order.
                var dcsJob = context.DcsJobs.Where(job => job.StatusID != DcsJobStatus.Completed.DatabaseKey).OrderBy(job => job.CreateTimeStamp).FirstOrDefault();

                if (dcsJob == null)
                {
                    LOG.Debug("No Pending DcsJobs.");
                    nextState = StateMachine.ACTIVE.ToString();
                }
                else
                {
                    jobId = dcsJob.BITSJobID;

                    // A record whose BITS job is gone is marked Completed and the cycle returns to
                    // STARTUP. The next startup tick then examines the next-oldest pending record.
                    if (!mgr.Jobs.TryGetValue(jobId, out jobAssignment))
                    {
                        mCurrentJob?.Dispose();
                        mCurrentJob = null;
                        LOG.DebugFormat("DCSJob BitsID: {0}.  No matching BITS Jobs. Setting DcsJob to Complete.", jobId);
                        dcsJob.StatusID = DcsJobStatus.Completed.DatabaseKey;
                        context.SaveChanges();
                        nextState = StateMachine.STARTUP.ToString();
                    }
                    else
                    {
                        mCurrentJob = jobAssignment;
                        // The adopted job becomes mCurrentJob, so later end and error handlers act
                        // on it.
                        nextState = EnumJobsDetermineNextState();
                    }
                }

            }

            stateMachine.Transition(nextState);
        }

        /// <summary>
        /// Maps the adopted BITS job to a state. Error goes to ERROR, and Transferred goes to the
        /// matching end state so the job is completed. Any other state goes to RECEIVING or
        /// TRANSMITTING, which call Resume and wait for a BITS notification, and an unrecognised
        /// job type goes to ERROR.
        /// </summary>
        private string EnumJobsDetermineNextState()
        {
            var nextState = string.Empty;

            if (mCurrentJob.State == JobState.Error)
            {
                LOG.ErrorFormat("Enumeration found Job in ERROR state. DCSJob ID: {0}. Error", mCurrentJob.JobId);
                nextState = StateMachine.ERROR.ToString();
            }
            else if (mCurrentJob.State == JobState.Transferred)
            {
                //Not handling JobState.FileTransferred in spec, transferred is the completed state.
                //BITS Jobs in Transferred state need to be completed

                LOG.DebugFormat("Enumeration found Job in TRANSFERRED state. DCSJob ID: {0}. Marking Job as complete", mCurrentJob.JobId);
                if (mCurrentJob.JobType == JobType.Download)
                {
                    nextState = StateMachine.RECEIVEEND.ToString();
                }
                else if (mCurrentJob.JobType == JobType.Upload)
                {
                    nextState = StateMachine.TRANSMITEND.ToString();
                }
            }
            else//Don't know what this Job is doing, but we need to wait for it and check periodically
            {
                LOG.DebugFormat("DCSJob ID: {0}. Need to wait for Existing Job to finish before continuing", mCurrentJob.JobId);
                if (mCurrentJob.JobType == JobType.Download)
                {
                    nextState = StateMachine.RECEIVING.ToString();
                }
                else if (mCurrentJob.JobType == JobType.Upload || mCurrentJob.JobType == JobType.UploadReply)
                {
                    nextState = StateMachine.TRANSMITTING.ToString();
                }
                else
                {
                    LOG.Error("Job was not type Download, or Upload or UploadReply.");
                    nextState = StateMachine.ERROR.ToString();
                }
            }

            return nextState;
        }

        /// <summary>
        /// Determines if the registration segment exists in /Temp/Outbound/Ready directory.
        /// </summary>
        private void HandlRegistration()
        {
            // Reads the pending segments of type Register through MessageSegment.
            var registrationSegments = MessageSegment.GetSegments(new List<RefData<SegmentType>> { SegmentType.Register });

            if (registrationSegments.Count() > 0)
            {
                LOG.Debug("RegistrationsFound");

                foreach (var registerSegment in registrationSegments)
                {
                    if (!string.IsNullOrEmpty(registerSegment.UserID))
                    {
                        //add the registered application to our list of registered applications
                        //so we may check for changes to this registered application
                        using (var context = new DataSyncContext())
                        {
                            // The database check ignores case. A user id already stored under
                            // other casing is skipped entirely and is not added to mUsers either.
                            if (context.RegisteredApplications.FirstOrDefault(ra => string.Compare(ra.UserID, registerSegment.UserID, true) == 0) == null)
                            {
                                // Each new registration gets a fresh RegisterID and is saved
                                // immediately, one context per segment.
                                var ra = new RegisteredApplication
                                {
                                    RegisterID = Guid.NewGuid(),
                                    UserID = registerSegment.UserID
                                };
                                AddUser(ra.UserID);
                                LOG.Debug($"Registered User {ra.UserID}.");
                                context.RegisteredApplications.Add(ra);
                                context.SaveChanges();
                            }
                        }
                    }
                }
            }

            // Counts all known users, not only new ones, so any earlier registration is enough to
            // continue to RECEIVEBEGIN.
            if (mUsers.Count > 0)
            {
                LOG.Debug(string.Format("Users list is > 0. Transitioning to '{0}'", StateMachine.RECEIVEBEGIN.ToString()));
                stateMachine.Transition(StateMachine.RECEIVEBEGIN.ToString());
            }
            else
            {
                LOG.Debug(string.Format("No users registered. Transitioning to '{0}'", StateMachine.STARTUP.ToString()));
                stateMachine.Transition(StateMachine.STARTUP.ToString());
            }
        }

        /// <summary>
        /// Creates the bits job.
        /// </summary>
        /// <param name="fileName">The dcs file name.</param>
        /// <param name="type">The type.</param>
        /// <returns></returns>
        private Guid CreateBitsJob(string fileName, JobType type)
        {
            string localPath = null;
            string remotePath = null;


            // Replaces mCurrentJob as a side effect, so the returned id and mCurrentJob always
            // refer to this new job.
            mCurrentJob = mgr.CreateJob("AVAIL Index Transmit", type);
            // These three flags match the handlers that act: mgr_OnJobError, mgr_OnJobTransferred
            // and mgr_OnJobModified.
            mCurrentJob.NotificationFlags = NotificationFlags.JobError | NotificationFlags.JobTransferred | NotificationFlags.JobModification;


            // An upload copies from the local transmit directory to the remote receive directory.
            // A download copies from the remote transmit directory to the local receive directory,
            // both under the same file name.
            if (type == JobType.Upload)
            {
                localPath = Path.Combine(Constants.TransmitDirectory, fileName);
                remotePath = Path.Combine(DCSFileMgr.Instance.ReceiveDirectoryRemote, fileName);
            }
            else if (type == JobType.Download)
            {
                localPath = Path.Combine(Constants.ReceiveDirectory, fileName);
                remotePath = Path.Combine(DCSFileMgr.Instance.TransmitDirectoryRemote, fileName);
            }

            var file = new BitsFileInfo(remotePath, localPath);
            mCurrentJob.AddFile(file);

            return mCurrentJob.JobId;
        }

        /// <summary>
        /// Reads one JSON segment per line until a null or empty line and hands them to action in
        /// chunks of chunkSize. The same list is cleared after each call, so action must not keep
        /// it. With chunkSize 2 and five lines, action gets 2, 2 and then 1 segment. When the count
        /// divides evenly, or the file is empty, the last call gets an empty list.
        /// </summary>
        public void UnpackFile(FileInfo fi, int chunkSize, Action<List<MessageSegment>> action)
        {
            using (var file = DCSFileMgr.Instance.OpenFile(fi.FullName))
            {
                var jsonMessage = file.ReadLine();

                int chunkCount = 1;
                List<MessageSegment> chunk = new List<MessageSegment>();

                while (!string.IsNullOrEmpty(jsonMessage))
                {
                    var segment = MessageSegment.Deserialize(jsonMessage);

                    // Only the first segment's UserID is used for the lookup, and Guid.Parse
                    // throws when that id is not a GUID.
                    if (!mAccountId.HasValue)
                    {
                        mAccountId = MasterService.GetAccountId(Guid.Parse(segment.UserID));
                    }

                    segment.AccountId = mAccountId.GetValueOrDefault();
                    segment.IsOutbound = false;

                    chunk.Add(segment);

                    if (chunkCount == chunkSize)
                    {
                        action.Invoke(chunk);

                        // Reset to 0 rather than 1 because the increment below runs before the
                        // next segment is added.
                        chunkCount = 0;
                        chunk.Clear();
                    }

                    jsonMessage = file.ReadLine();
                    chunkCount++;
                }

                // Flushes the remainder, which may be empty.
                action.Invoke(chunk);
            }
        }

        void IPackager.StartService(bool autoReset)
        {
            LOG.Debug(string.Format("Attempting to listen with autoreset={0}.", autoReset.ToString()));
            // Set before INIT so that Initialize builds the timers with this AutoReset value.
            mAutoReset = autoReset;
            stateMachine.Transition(StateMachine.INIT.ToString());
        }

        void IPackager.StartService()
        {
            ((IPackager)this).StartService(true);
        }

        /// <summary>
        /// The SHUTDOWN handler disables the timers and disposes this instance.
        /// </summary>
        void IPackager.Shutdown()
        {
            LOG.Debug("Shutting down...");
            stateMachine.Transition(StateMachine.SHUTDOWN.ToString());
        }

        event JobCompletedHandler IPackager.JobCompleted
        {
            add
            {
                JobCompleted += value;
            }

            remove
            {
                JobCompleted -= value;
            }
        }

        event JobUpdatedHandler IPackager.JobUpdated
        {
            add
            {
                JobUpdated += value;
            }

            remove
            {
                JobUpdated -= value;
            }
        }

        event UnhandledExceptionHandler IPackager.UnhandledException
        {
            add
            {
                UnhandledException += value;
            }

            remove
            {
                UnhandledException -= value;
            }
        }

        /// <summary>
        /// Returns an empty string when there are no New segments for the known users. On success
        /// it returns the created file's name, named after SourceFileID plus ".dcs".
        /// BUILD_TRANSMIT_ERROR is returned when packaging reports failure.
        /// </summary>
        public string BuildTransmit()
        {
            var fileName = string.Empty;
            SegmentSourceFile sourceFile = MessageSegment.GetSegmentsWithFileInfo(mUsers, true, new List<RefData<SegmentStatus>> { SegmentStatus.New });

            LOG.Debug($"Number of segments '{sourceFile?.Segments?.Count}'.");

            if (sourceFile != null && sourceFile.Segments != null && sourceFile.Segments.Count > 0)
            {
                var fileNameValue = string.Format("{0}{1}", sourceFile.SourceFileID, ".dcs");

                using (var file = DCSFileMgr.Instance.CreateTransmitFile(fileNameValue))
                {
                    if (PackageSegments(sourceFile.Segments, file))
                    {
                        fileName = file.FileName;
                    }
                    else
                    {
                        fileName = BUILD_TRANSMIT_ERROR;
                    }
                }
            }
            return fileName;
        }

        /// <summary>
        /// Writes one serialized segment per line, oldest first, which is the line-per-segment
        /// layout UnpackFile reads back.
        /// </summary>
        private bool PackageSegments(IEnumerable<MessageSegment> segments, DCSFileStream file)
        {
            bool noError = true;
            foreach (var segment in segments.OrderBy(s => s.CreatedDateTime))
            {
                file.WriteLine(MessageSegment.Serialize(segment));
            }

            return noError;
        }

        private void HandleTransmitBegin()
        {
            bool hasWork = false;

            // The empty string and the BUILD_TRANSMIT_ERROR sentinel both mean that no upload is
            // started.
            var fileName = BuildTransmit();

            LOG.Debug($"File built to transmit '{fileName}'");

            if (!string.IsNullOrEmpty(fileName) && fileName != BUILD_TRANSMIT_ERROR)
            {
                var bitsId = CreateBitsJob(fileName, JobType.Upload);

                using (var context = new DataSyncContext())
                {
                    // The file name's stem is parsed as the DcsJob id, so it must be a GUID or
                    // Guid.Parse throws. The same id later locates the source file in
                    // DeleteSourceFile.
                    var idFromFileName = Guid.Parse(Path.GetFileNameWithoutExtension(fileName));
                    var dcsJobs = context.DcsJobs.Where(jobs => jobs.ID == idFromFileName);

                    DcsJob job;

                    // An existing row with this id is reused and updated in place, so sending the
                    // same source file twice does not insert a duplicate row.
                    if (dcsJobs.Count() > 0)
                    {
                        job = dcsJobs.FirstOrDefault();
                    }
                    else
                    {
                        job = new DcsJob();
                        job.ID = Guid.Parse(Path.GetFileNameWithoutExtension(fileName));
                        job.CreateTimeStamp = DateTime.UtcNow;
                        context.DcsJobs.Add(job);
                    }

                    job.BITSJobID = bitsId;
                    job.StatusID = DcsJobStatus.InProgress.DatabaseKey;
                    job.TypeID = DcsType.Transmit.DatabaseKey;
                    context.SaveChanges();
                }

                hasWork = true;
            }

            // With autoReset on and nothing to send, the cycle goes straight back to STARTUP.
            if (mAutoReset && !hasWork)
            {
                stateMachine.Transition(StateMachine.STARTUP.ToString());
            }
            else
            {
                stateMachine.Transition(StateMachine.TRANSMITTING.ToString());
            }
        }

        /// <summary>
        /// Resume starts or continues the upload. The state then waits for mgr_OnJobTransferred to
        /// request TRANSMITEND, or mgr_OnJobError to request ERROR.
        /// </summary>
        private void HandleTransmitting()
        {
            LOG.Debug($"Calling resume on CurrentJob '{mCurrentJob.JobId}'");
            mCurrentJob.Resume();
        }

        /// <summary>
        /// The BITS job is completed before its local file is deleted and its DcsJob row is marked
        /// Completed.
        /// </summary>
        private void HandleTransmitEnd()
        {
            CompleteJob();
            DeleteTransmittedFile();
            UpdateDcsJobStatus();

            stateMachine.Transition(StateMachine.STARTUP.ToString());
        }

        /// <summary>
        /// EnumFiles runs before Complete, and the job's Files list is read afterwards by
        /// DeleteTransmittedFile and HandleReceiveEnd.
        /// </summary>
        private void CompleteJob()
        {
            mCurrentJob.EnumFiles();
            mCurrentJob.Complete();
        }

        private void CancelJob()
        {

            if (mCurrentJob != null)
            {
                mCurrentJob.EnumFiles();
                mCurrentJob.Cancel();
            }
            else //should not happen
            {
                LOG.Warn("Attempted to call cancel when mCurrentJob is NULL.");
            }
        }

        /// <summary>
        /// Removes the DcsJob row for the current BITS job. It does nothing when there is no
        /// current job or its id is the empty Guid.
        /// </summary>
        private void DeleteCurrentJob()
        {
            if (mCurrentJob != null)
            {
                if (mCurrentJob.JobId != default(Guid))
                {
                    using (var context = new DataSyncContext())
                    {
                        var dcsRecord = context.DcsJobs.FirstOrDefault(dcs => dcs.BITSJobID == mCurrentJob.JobId);

                        if (dcsRecord != null)
                        {
                            context.DcsJobs.Remove(dcsRecord);
                            context.SaveChanges();
                        }
                    }
                }
            }
        }

        private void HandleReceiveBegin()
        {
            bool noError = true;
            bool foundFileToDownload = false;
            string fileName = null;

            foreach (string userId in mUsers)
            {
                try
                {
                    fileName = string.Empty;

                    if (fileName == BUILD_TRANSMIT_ERROR)
                    {
                        noError = false;
                    }
                    else if (!string.IsNullOrEmpty(fileName))
                    {
                        foundFileToDownload = true;
                        LOG.Debug(string.Format("Starting download '{0}'", fileName));
                        var bitsId = CreateBitsJob(fileName, JobType.Download);

                        using (var context = new DataSyncContext())
                        {
                            var job = new DcsJob();
                            job.ID = Guid.NewGuid();
                            job.CreateTimeStamp = DateTime.UtcNow;
                            job.BITSJobID = bitsId;
                            job.StatusID = DcsJobStatus.InProgress.DatabaseKey;
                            job.TypeID = DcsType.Receive.DatabaseKey;
                            context.DcsJobs.Add(job);
                            context.SaveChanges();
                        }
                    }

                }
                catch (Exception ex)
                {
                    // A failure for one user requests ERROR and the loop continues with the
                    // remaining users.
                    noError = false;
                    LOG.Error(string.Format("Exception checking for downloads - {0}", ex.Message));
                    stateMachine.Transition(StateMachine.ERROR.ToString());
                }
            }

            // Goes to TRANSMITBEGIN when nothing was queued and no user failed, or to RECEIVING
            // when a download job was created.
            if (!foundFileToDownload & noError)
            {
                stateMachine.Transition(StateMachine.TRANSMITBEGIN.ToString());
            }
            else if (foundFileToDownload)
            {
                stateMachine.Transition(StateMachine.RECEIVING.ToString());
            }
            else if (fileName == BUILD_TRANSMIT_ERROR)
            {
                stateMachine.Transition(StateMachine.STARTUP.ToString());
            }

        }

        private void HandleReceiving()
        {
            mCurrentJob.Resume();
        }

        private void HandleReceiveEnd()
        {
            CompleteJob();
            UpdateDcsJobStatus();

            // A chunk size of 1 saves each received segment on its own. The final call gets an
            // empty list and saves nothing.
            UnpackFile(new FileInfo(mCurrentJob.Files[0].LocalName), 1, (List<MessageSegment> segments) =>
            {
                foreach (var segment in segments)
                {
                    segment.Save();
                }
            });

            stateMachine.Transition(StateMachine.STARTUP.ToString());
        }

        /// <summary>
        /// This should only happen when there is a major problem.
        /// and the packager is potentially unable to talk to BITS.
        /// We're going to attempt an auto restart from here.
        /// These Job Errors should be handled inside
        /// the appropriate states
        /// </summary>
        private async void HandleError()
        {
            // The source state and job id are captured for the log before the job row is removed
            // and the job cancelled.
            var sourceState = stateMachine.TransitionSourceState;
            var sourceStateString = sourceState == null ? "null" : sourceState.Name;

            var bitsJobIsNotNullString = mCurrentJob == null ? "null" : "NOT null";
            var bitsJobId = mCurrentJob == null ? "unknown" : mCurrentJob.JobId.ToString();

            LOG.Error($"StateMachine transitioned to ERROR state from '{sourceStateString}'. Current Bits Job is '{bitsJobIsNotNullString}'. Bits Job ID is '{bitsJobId}'");

            // The row is removed before the job is cancelled, so the Error status that
            // mgr_OnJobError may have written goes away with the row.
            DeleteCurrentJob();
            CancelJob();

            //auto reset
            stateMachine.Transition(StateMachine.STARTUP.ToString());
        }

        /// <summary>
        /// Runs on a timer thread. Exceptions are logged and passed to UnhandledException
        /// subscribers instead of escaping the Elapsed handler.
        /// </summary>
        private void Active(object sender, ElapsedEventArgs args)
        {
            try
            {
                stateMachine.Transition(StateMachine.REGISTRATION.ToString());
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
                if (UnhandledException != null)
                {
                    UnhandledException(this, ex);
                }
            }
        }

        /// <summary>
        /// Runs on a timer thread and handles exceptions the same way as Active.
        /// </summary>
        private void Startup(object sender, ElapsedEventArgs args)
        {
            try
            {
                stateMachine.Transition(StateMachine.ENUMJOBS.ToString());
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
                if (UnhandledException != null)
                {
                    UnhandledException(this, ex);
                }
            }
        }

        #region BITS event handlers

        /// <summary>
        /// Only logs, substituting "empty" for blank text; no state change follows.
        /// </summary>
        private void mgr_OnInterfaceError(object sender, BitsInterfaceNotificationEventArgs args)
        {
            string description = !string.IsNullOrWhiteSpace(args.Description) ? args.Description : "empty";

            string msg = !string.IsNullOrWhiteSpace(args.Message) ? args.Message : "empty";

            LOG.Debug(String.Format("InterfaceError.. Desc = '{0}', Msg = '{1}'", description, msg));
        }

        private void mgr_OnJobAdded(object sender, NotificationEventArgs args)
        {
        }

        private void mgr_OnJobError(object sender, ErrorNotificationEventArgs args)
        {
            // Matches by job id, so errors from other BITS jobs on the machine are only logged at
            // debug level.
            if (mCurrentJob == null || mCurrentJob.JobId != args.Job.JobId)
            {
                LOG.Debug($"Received notification for a job created by another user. JobID = '{args.Job.JobId}'");
                return;
            }

            var job = args.Job;
            var messageText = "no detailed message";

            if (args.Error != null)
            {
                messageText = string.Format("'{0}'", !string.IsNullOrWhiteSpace(args.Error.Description) ? args.Error.Description : "empty string");
            }

            LOG.Error(string.Format("Job {0} had an error. {1}", job.JobId, messageText));

            // The row is marked Error before ERROR is requested, and HandleError then removes that
            // row.
            using (var context = new DataSyncContext())
            {
                var dcsRecord = context.DcsJobs.FirstOrDefault(dcs => dcs.BITSJobID == job.JobId);

                if (dcsRecord != null)
                {
                    dcsRecord.StatusID = DcsJobStatus.Error.DatabaseKey;
                    context.SaveChanges();
                }
            }

            stateMachine.Transition(StateMachine.ERROR.ToString());
        }

        private void mgr_OnJobModified(object sender, NotificationEventArgs args)
        {
            // Builds progress arguments only when someone has subscribed.
            if (JobUpdated != null)
            {
                var jobArgs = new JobArgs();

                jobArgs.JobID = args.Job.JobId;
                jobArgs.BytesTotal = args.Job.Progress.BytesTotal;
                jobArgs.BytesSent = args.Job.Progress.BytesTransferred;

                JobUpdated(jobArgs);
            }
        }

        private void mgr_OnJobRemoved(object sender, NotificationEventArgs args)
        {
        }

        private void mgr_OnJobTransferred(object sender, NotificationEventArgs args)
        {
            // Any args.Job that is not the same object reference as mCurrentJob is ignored.
            if (mCurrentJob != args.Job)
            {
                return;
            }

            LOG.Debug($"Job {args.Job.JobId} transferred.");

            // Download jobs finish through RECEIVEEND, and upload or upload-reply jobs through
            // TRANSMITEND. Any other type goes to ERROR.
            if (mCurrentJob.JobType == JobType.Download)
            {
                stateMachine.Transition(StateMachine.RECEIVEEND.ToString());
            }
            else if (mCurrentJob.JobType == JobType.Upload || mCurrentJob.JobType == JobType.UploadReply)
            {
                stateMachine.Transition(StateMachine.TRANSMITEND.ToString());
            }
            else
            {
                stateMachine.Transition(StateMachine.ERROR.ToString());
            }
        }

        #endregion

        #region Helper Methods


        private void DeleteTransmittedFile()
        {
            File.Delete(mCurrentJob.Files[0].LocalName);
        }

        private void DeleteSourceFile(DcsJob job)
        {
            // Builds the name from the DcsJob id plus the preprocess extension inside the outbound
            // changes directory, and passes the resulting path to DeleteFromDatabase.
            MessageSegment.DeleteFromDatabase(Path.Combine(MessageSegment.BuildDirectory(MessageSegment.DIR_OUTBOUND_CHANGES), $"{job.ID.ToString()}.{MessageSegment.PREPROCESS_FILE_EXTENSION}"));
        }

        /// <summary>
        /// Marks the current job's row Completed and deletes its source entry. JobCompleted is
        /// raised with the BITS job id even when no row matched.
        /// </summary>
        private void UpdateDcsJobStatus()
        {
            using (var context = new DataSyncContext())
            {
                var dcsRecord = context.DcsJobs.Where(dcs => dcs.BITSJobID == mCurrentJob.JobId).FirstOrDefault();

                if (dcsRecord != null)
                {
                    dcsRecord.StatusID = DcsJobStatus.Completed.DatabaseKey;
                    context.SaveChanges();
                    DeleteSourceFile(dcsRecord);
                }
            }
            JobCompleted?.Invoke(mCurrentJob.JobId);
        }


        #endregion

    }
}
