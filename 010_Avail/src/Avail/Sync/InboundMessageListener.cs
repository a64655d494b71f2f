/*
 * Polls an inbound segment store on a timer and hands inventory and change segments to handlers
 * chosen for the client or the server role. It can also push segments that callers supply through
 * a dataflow pipeline. The constructor picks the client or server versions of the inventory
 * handler, the selectors, the comparison strategies, the poster and the two segment processors.
 * The processors receive this listener, so they can reach those strategies through the internal
 * properties. Each timer tick first processes inventory segments, then change segments grouped by
 * object key or by transaction, and deletes segments left in Processing status once they are
 * handled. Process and Flush form a session: the first Process builds the pipeline and sends a
 * beginning-of-file marker, and Flush sends the end-of-file marker, drains the pipeline and
 * discards it.
 */
namespace Avail.Sync
{
    using Avail.Sync.ChangeSegments;
    using Avail.Sync.DataStore.RefData;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Timers;
    using Avail.Sync.InventorySegments;
    using Avail.Sync.Extensions;
    using System.Diagnostics;
    using Avail.Sync.Strategies.MessageSegmentProcessing;
    using Common.Logging;
    using Avail.Sync.PostingStrategy;

    #region InboundMessageListener

    /// <summary>
    /// Inbound Message Listener for Change segments
    /// </summary>
    internal class InboundMessageListener
    {
        #region Per instance members

        /// <summary>
        /// Client or server inventory handler chosen in the constructor; it consumes the inventory
        /// segments selected at the start of each tick.
        /// </summary>
        private IInventoryHandler mInventoryHandler;
        private ISelectInventoryBehavior _inventorySelectBehavior;
        /// <summary>
        /// Comparison strategy for inbound master segments, in a client or server flavor, exposed
        /// to the processors as CompMasterInboundStrategy.
        /// </summary>
        private ISegmentCompStrategy _identifyMasterInboundStrategy;
        private ISelectSegmentBehavior mSegmentSelectBehavior;
        /// <summary>
        /// Built the same way for both roles; the server posting strategy is also constructed with
        /// this same instance.
        /// </summary>
        private ISegmentCompStrategy _compOutboundStrategy;
        /// <summary>
        /// Client or server posting strategy; Stop shuts it down after halting the timer.
        /// </summary>
        private IPostingStrategy mPostingBehavior;
        /// <summary>
        /// The regular and transaction processors are used both by the timer loop and by the
        /// pipeline built in Process.
        /// </summary>
        private ISegmentProcessor _regularSegmentProcessor;
        private ISegmentProcessor _transactionSegmentProcessor;
        /// <summary>
        /// Created lazily by Process and set back to null by Flush, so a non-null value means a
        /// Process/Flush session is open.
        /// </summary>
        private MessageSegmentProcessorPipeline _messageSegmentProcessorPipeline;
        private object _syncObject = new object();
        /// <summary>
        /// Raises Elapsed every interval milliseconds on a thread-pool thread once Start is called;
        /// the constructor leaves it stopped.
        /// </summary>
        private Timer mListeningTimer;

        #endregion Per instance members

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="InboundMessageListener"/> class.
        /// </summary>
        /// <param name="isClient">if set to <c>true</c> [is client].</param>
        /// <param name="interval">The interval.</param>
        public InboundMessageListener(bool isClient, long interval)
        {
            // An interval below MIN_INTERVAL is raised to it, e.g. 1000 becomes 5000; the listening
            // timer polls the inbound queue at the clamped interval.
            interval = interval < MIN_INTERVAL ? MIN_INTERVAL : interval;
            mListeningTimer = new Timer(interval);
            mListeningTimer.Elapsed += ListeningTimer_Elapsed;
            _compOutboundStrategy = new OutboundSegmentCompStrategy();
            _inventorySelectBehavior = new SelectInventoryBehavior();

            // isClient decides every role-dependent collaborator; the processors get this instance
            // and can reach the others through its internal properties.
            if (isClient)
            {
                mInventoryHandler = new ClientInventoryHandler();
                _identifyMasterInboundStrategy = new ClientMasterSegmentCompStrategy();
                mSegmentSelectBehavior = new ClientSelectSegment();
                mPostingBehavior = new ClientBufferPostingStrategy();
                _transactionSegmentProcessor = new SegmentTransactionProcessorClient(this);
                _regularSegmentProcessor = new ClientSegmentProcessor(this);
            }
            else
            {
                mInventoryHandler = new ServerInventoryHandler();
                _identifyMasterInboundStrategy = new ServerMasterSegmentCompStrategy();
                mSegmentSelectBehavior = new ServerSelectSegment();
                mPostingBehavior = new ServerPostingStrategy(_compOutboundStrategy);
                _transactionSegmentProcessor = new SegmentTransactionProcessorServer(this);
                _regularSegmentProcessor = new SegmentProcessor(this);
            }
        }

        #endregion Constructor

        #region Private/Internal/Protected Methods

        /// <summary>
        /// Listenings the timer elapsed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ElapsedEventArgs" /> instance containing the event data.</param>
        private void ListeningTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Holds the change segments selected for this tick; it is declared outside the try so
            // the catch can match database records against these in-memory copies.
            List<MessageSegment> mStop;
            #region inventory messages
            try
            {
                // Inventory is handled as one block; after the handler returns, the inventory
                // segments still in Processing status and selected with serverRespond false are
                // deleted.
                List<MessageSegment> inventorySegments = _inventorySelectBehavior.SelectInventorySegments();
                if (inventorySegments != null && inventorySegments.Count > 0)
                {
                    mInventoryHandler.ProcessInventory(inventorySegments);
                    MessageSegment.DeleteFromDatabase(MessageSegment.GetSegments(
                        serverRespond: false,
                        segmentTypes: new List<RefData<SegmentType>> { SegmentType.Inventory },
                        segStatus: new List<RefData<SegmentStatus>> { SegmentStatus.Processing }));
                }
            }
            catch (Exception ex)
            {
                // The error is logged and swallowed, so change-segment processing below still runs
                // on this tick.
                LOG.Error(ex);
                
                //error did occur, reset for future process
                var inventorySegments = MessageSegment.GetSegments(
                    serverRespond: false,
                    segmentTypes: new List<RefData<SegmentType>> { SegmentType.Inventory },
                    segStatus: new List<RefData<SegmentStatus>> { SegmentStatus.Processing });
                if(inventorySegments.Count > 0)
                {
                    MessageSegment.MarkStatus(inventorySegments,SegmentStatus.New);
                }
            }
            #endregion inventory messages
            // Cleared before selection so that, if SelectSegments itself throws, the catch sees
            // null and skips the per-segment restore.
            mStop = null;
            try
            {
                //collecting segments
                mStop = mSegmentSelectBehavior.SelectSegments();

                MessageSegment segment = null;
                //looping segment
                while (mStop.Count > 0)
                {
                    // Each pass takes the first remaining segment and gathers every selected
                    // segment with its object key; each branch removes what it handled from mStop,
                    // which is what lets the while loop end.
                    segment = mStop[0];
                    var objSegments = mStop.Where(segs => segs.ObjectKey == segment.ObjectKey);
                    #region Fetching Segments

                    // Inbound segments with a transaction ID take priority, and the oldest by
                    // CreatedDateTime decides which transaction this pass handles, even when other
                    // segments of the object have no transaction.
                    var changeSegments = objSegments.Where(segs => segs.TransactionID != null && segs.IsOutbound == false)
                                                 .OrderBy(segs => segs.CreatedDateTime);
                    List<MessageSegment> transactionalSegments;

                    //transactional segments selection
                    if (changeSegments.Count() > 0)
                    {
                        segment = changeSegments.FirstOrDefault();
                        var transID = segment.TransactionID.Value;
                        // Members are gathered from all of mStop, not only from this object's
                        // segments, so members with other object keys are included too.
                        var transSegments = mStop.Where(transSegs => transSegs.TransactionID.HasValue && transSegs.TransactionID.Value == transID);

                        // TransactionCount on the first member is the expected size; with a count
                        // of 3 and only 2 selected, the two are saved back to wait for the rest,
                        // and otherwise the full set goes to the transaction processor.
                        if (transSegments.FirstOrDefault().TransactionCount != transSegments.Count())
                        {
                            MessageSegment.SaveSegments(transSegments);
                        }
                        else
                        {
                            TransactionProcessor.ProcessSegments(transSegments.ToList());
                        }
                        // Removing the members, whether handled or deferred, keeps later passes of
                        // this tick from picking them up again.
                        mStop.RemoveAll(item => transSegments.Contains(item));
                    }
                    else
                    {
                        #region Regular Processor

                        // With no transactional inbound segment, all of the object's segments go
                        // to the regular processor together in one call.
                        RegularProcessor.ProcessSegments(objSegments.ToList());
                        mStop.RemoveAll(seg => objSegments.Contains(seg));

                        #endregion Regular Processor
                    }
                    // The lookup below uses the segment handled in this pass, so it is
                    // keyed by its transaction ID when it has one and otherwise by its object key.
                    transactionalSegments = null;
                    if (segment.TransactionID != null)
                    {
                        // Only Change segments still in Processing status are fetched, so segments
                        // the processors left in another status survive the deletion below.
                        transactionalSegments = MessageSegment.GetSegments(null,
                                                                               null,
                                                                               null,
                                                                               null,
                                                                               new List<RefData<SegmentType>>
                                                                               {
                                                                                    SegmentType.Change
                                                                               },
                                                                               new List<RefData<SegmentStatus>>
                                                                               {
                                                                                    SegmentStatus.Processing
                                                                               },
                                                                               null,
                                                                               segment.TransactionID);
                    }
                    else
                    {
                        transactionalSegments = MessageSegment.GetSegments(
                                                    null,
                                                    segment.ObjectKey,
                                                    segmentTypes: new List<RefData<SegmentType>>
                                                    {
                                                        SegmentType.Change
                                                    },
                                                    segStatus: new List<RefData<SegmentStatus>>
                                                    {
                                                        SegmentStatus.Processing,
                                                    });
                    }
                    //deleting
                    if (transactionalSegments != null && transactionalSegments.Count > 0)
                    {
                        // Deletion happens in each pass, right after its object or transaction is
                        // handled, rather than once at the end of the tick.
                        MessageSegment.DeleteFromDatabase(transactionalSegments);
                    }

                    #endregion Fetching Segments
                }
            }
            catch (Exception ex)
            {
                // Any error ends the whole change loop for this tick; the segments not yet handled
                // are recovered below instead.
                LOG.Error(ex);
                // Two sets are fetched: Processing change segments with serverRespond false, which
                // are restored from the in-memory copies, and those with serverRespond true, which
                // are marked Pending.
                var incorrectlyProcessedSegments = MessageSegment.GetSegments(
                    serverRespond: false,
                    segmentTypes: new List<RefData<SegmentType>> { SegmentType.Change },
                    segStatus: new List<RefData<SegmentStatus>> { SegmentStatus.Processing });
                var unprocessedSegments =  MessageSegment.GetSegments(
                    serverRespond: true,
                    segmentTypes: new List<RefData<SegmentType>> { SegmentType.Change },
                    segStatus: new List<RefData<SegmentStatus>> { SegmentStatus.Processing });

                if (incorrectlyProcessedSegments.Count > 0 && mStop != null)
                {
                    foreach (var segment in incorrectlyProcessedSegments)
                    {
                        // DatabaseKey finds the copy selected at the start of the tick; saving it
                        // writes that earlier state back over the Processing record.
                        var segmentFound = mStop.FirstOrDefault(s => s.DatabaseKey == segment.DatabaseKey);
                        if (segmentFound != null)
                        {
                           //unprocessed keep original state
                           segmentFound.Save();
                        } 
                    }
                }
                if (unprocessedSegments.Count > 0)
                {
                    MessageSegment.MarkStatus(unprocessedSegments,SegmentStatus.Pending);
                }
            }
        }

        #endregion Private/Internal/Protected Methods

        /// <summary>
        /// Application request to Register for receiving messages
        /// </summary>
        /// <param name="appID">The application.</param>
        /// <param name="userID">The user identifier.</param>
        internal void RegisterApp(string appID, string userID)
        {
            // Registration is an outbound Register segment for the user, in New status with an
            // acknowledgement requested and no transaction, stored through SaveRegistration.
            var registerSegment = new MessageSegment(userID,
                                                     "register",
                                                     SegmentType.Register,
                                                     SegmentStatus.New,
                                                     transactionID: null,
                                                     ackRequested: true,
                                                     outbound: true,
                                                     transactionCount: 0);
            MessageSegment.SaveRegistration(registerSegment);
        }
        #region listener control

        internal void Start()
        {
            // Polling begins only here, because the timer is created disabled.
            mListeningTimer.Start();
        }

        internal void Stop()
        {
            // Stopping the timer prevents new ticks but does not wait for a tick already running
            // on a thread-pool thread.
            mListeningTimer.Stop();
            mPostingBehavior.Shutdown();
        }

        #endregion listener control

        internal void Process(MessageSegment msgSegment)
        {
            // The first Process after construction or after a Flush builds a fresh pipeline and
            // sends a BeginningOfFile segment with this segment's UserID ahead of it, so each
            // session starts with that marker.
            if (_messageSegmentProcessorPipeline == null)
            {
                // The pipeline gets the same processors that the timer loop uses.
                _messageSegmentProcessorPipeline = new MessageSegmentProcessorPipeline(RegularProcessor, TransactionProcessor);
                var beginOfFile = new MessageSegment(msgSegment.UserID,
                                                     SegmentType.BeginningOfFile)
                {
                    AgentID = "SegmentProcessor",
                    IsOutbound = false
                };
                _messageSegmentProcessorPipeline.ProcessMessageSegment(beginOfFile);
            }
            _messageSegmentProcessorPipeline.ProcessMessageSegment(msgSegment);
        }
        /// <summary>
        /// Ends the session that Process opened: it sends an EndOfFile marker with an empty user
        /// ID, then blocks until the pipeline has handled every queued segment. It needs a Process
        /// call first, since the pipeline exists only after one.
        /// </summary>
        internal void Flush()
        {
            try {
                var endOfFile = new MessageSegment(string.Empty, SegmentType.EndOfFile)
                {
                    AgentID = "SegmentProcessor",
                    IsOutbound = false
                };
                _messageSegmentProcessorPipeline.ProcessMessageSegment(endOfFile);
                _messageSegmentProcessorPipeline.Flush();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Clearing the pipeline in finally, on success or failure, makes the next Process
                // start a new session with its own BeginningOfFile.
                _messageSegmentProcessorPipeline = null;
            }
        }

        /// <summary>
        /// These accessors let the segment processors, which hold a reference to this listener,
        /// reach the role-specific collaborators chosen in the constructor.
        /// </summary>
        internal IPostingStrategy Poster
        {
            get { return mPostingBehavior; }
        }
        internal ISegmentCompStrategy CompMasterInboundStrategy
        {
            get { return _identifyMasterInboundStrategy; }
        }

        internal ISegmentCompStrategy CompMasterOutboundStrategy
        {
            get { return _compOutboundStrategy; }
        }

        internal ISegmentProcessor RegularProcessor
        {
            get { return _regularSegmentProcessor; }
        }

        internal ISegmentProcessor TransactionProcessor
        {
            get { return _transactionSegmentProcessor; }
        }

        protected readonly ILog LOG = LogManager.GetLogger("Priravio.Sync");
        #region constants

        /// <summary>
        /// Minimum polling interval in milliseconds, the unit System.Timers.Timer uses.
        /// </summary>
        private const int MIN_INTERVAL = 5000;

        #endregion constants
    }

    #endregion InboundMessageListener
}
