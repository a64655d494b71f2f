/*
 * Runs the one sync controller of the process, built lazily on first use. On that first use it
 * reads its client or server role, its listen interval and its on/off switch from appSettings,
 * then creates an InboundMessageListener that handles message segments. Callers register change
 * agents by agent ID as types: a receiver, plus an optional router and conflict helper. Each kind
 * is kept in its own table behind its own reader-writer lock, and instances are created on first
 * lookup and cached. StartService needs sync enabled and at least one registered receiver, so
 * agents must be registered first. Outgoing changes, deletes and inventory go through the
 * listener's Poster: a client posts once toward the server, while a server asks the agent's router
 * for a distribution list and posts a copy to each user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Configuration;

using Avail.Sync.DataStore.RefData;
using Avail.Sync.Exceptions;
using Avail.Sync.ResponsibilityChains;
using Common.Logging;

namespace Avail.Sync
{
	public class DataSyncController : IDataSync, IDataSyncServer
	{
		#region Properties and Fields
		
		protected readonly ILog LOG = LogManager.GetLogger("Avail.Sync");

		/// <summary>
		/// Set by the constructor itself, not by the caller of new, and checked under instanceLock.
		/// </summary>
		private static DataSyncController instance;
		private static readonly object instanceLock = new object();
		/// <summary>
		/// False when Sync is off or when any appSetting fails to parse; then agent registration
		/// throws, RegisterApp does nothing and StartService returns false.
		/// </summary>
		private bool mShouldSync;

		private InboundMessageListener mListener;
		/// <summary>
		/// Only the coordinator type is kept; GetTransCoordinator creates a new instance of it on
		/// every call.
		/// </summary>
		private Type mTransactionCoordinator;
		
		private bool mIsClient;
		/// <summary>
		/// Held in milliseconds after construction: the ListenInterval setting is given in seconds
		/// and multiplied by 1000, so 5 becomes 5000.
		/// </summary>
		private long mListenInterval;

		/// <summary>
		/// Guards the event delegates and BuildAgentList.
		/// </summary>
		private object _syncObject = new object();

		/// <summary>
		/// Exposes the same table the receiver lock guards; the setter replaces it wholesale, and
		/// StartService, registration and GetProcessor then all work on the new table.
		/// </summary>
		public Dictionary<string, ReceiverInfo> ChangeAgents
		{
			get { return mRegisteredReceivers; }
			set { mRegisteredReceivers = value; }
		}

		/// <summary>
		/// Milliseconds the receiver lock is tried before giving up; the router and helper timeouts
		/// of -1 wait without limit.
		/// </summary>
		private int mReceiverTimeout = 300;
		private System.Threading.ReaderWriterLockSlim mReceiverLock = new ReaderWriterLockSlim();
		/// <summary>
		/// Registered receiver types keyed by agent ID; mReceiverInstances holds the created
		/// objects under the same lock.
		/// </summary>
		private Dictionary<string, ReceiverInfo> mRegisteredReceivers = new Dictionary<string, ReceiverInfo>();

		private int mRouterTimeout = -1;
		private System.Threading.ReaderWriterLockSlim mRouterLock = new ReaderWriterLockSlim();
		private Dictionary<string, Type> mRegisteredRouters = new Dictionary<string, Type>();

		private int mHelperTimeout = -1;
		private System.Threading.ReaderWriterLockSlim mHelperLock = new ReaderWriterLockSlim();
		private Dictionary<string, Type> mRegisteredHelpers = new Dictionary<string, Type>();

		/// <summary>
		/// Cached instances made by GetProcessor and GetRouter; cleared when the service stops, so
		/// the next lookup builds fresh ones.
		/// </summary>
		private Dictionary<string, IChangeAgent> mReceiverInstances = new Dictionary<string, IChangeAgent>();
		private Dictionary<string, IRoutable> mRouterInstances = new Dictionary<string, IRoutable>();

        public AVAIL.Infrastructure.Interfaces.Services.IMasterService MasterService { get; set; }

		/// <summary>
		/// Chosen once in the constructor from the role and used by SecurityCheck.
		/// </summary>
		private PostingSecurityHandler postingSecurityCheck;
		
		#endregion

		#region Structure

		static DataSyncController()
		{ }

		private DataSyncController()
		{
			try
			{
				// Publishing the instance before the config reads means InstanceIntern returns
				// this object even though the result of the new expression is discarded.
				instance = this;

				// TryParse leaves mIsClient false on failure, so a missing IsClient setting also
				// makes the controller act as a server below.
				if (!Boolean.TryParse(ConfigurationManager.AppSettings["IsClient"], out mIsClient))
				{
					throw new Exception("IsClient appsetting value is missing or Invalid");
				}

				if (!Int64.TryParse(ConfigurationManager.AppSettings["ListenInterval"], out mListenInterval))
				{
					throw new Exception("'ListenInterval' appsetting is missing from config file.");
				}
				// Converts seconds to milliseconds; a missing value throws before this line and
				// leaves the interval at 0.
				mListenInterval *= 1000;

				// Convert.ToBoolean gives false for a missing key and throws FormatException on
				// other text, which the catch turns into sync off.
				mShouldSync = Convert.ToBoolean(ConfigurationManager.AppSettings["Sync"]);
			}
			catch (Exception ex)
			{
				LOG.Warn(ex);
				// A config failure turns sync off, but construction goes on, so the security
				// handler and the listener are still created.
				mShouldSync = false;
			}

			if (mIsClient)
			{
				postingSecurityCheck = new DefaultGrantSecurityHandler();
			}
			else
			{
				postingSecurityCheck = new SessionCheckSecurityHandler();
			}
			
			// Created last so it gets the parsed role and the interval in milliseconds.
			mListener = new InboundMessageListener(this.mIsClient, mListenInterval);
		}

		/// <summary>
		/// The one controller of the process, made on first use from the appSettings IsClient,
		/// ListenInterval (seconds) and Sync.
		/// </summary>
		public static IDataSync Instance
		{
			get
			{
				return InstanceIntern;
			}
		}

		internal static DataSyncController InstanceIntern
		{
			get
			{
				// The lock makes sure only one controller is built when several first callers
				// race; every later call still takes the lock briefly.
				lock (instanceLock)
				{
					if (instance == null)
					{
						new DataSyncController();
					}
				}
				return instance;
			}
		}

		bool IDataSync.SyncAllowed
		{
			get { return mShouldSync; }
		}

		void IDataSync.Init()
		{ }

		public Boolean StartService()
		{
			Boolean result = false;
			// Returns false without starting when sync is off, when the receiver lock isn't had
			// within 300 ms, or when no receiver is registered.
			if (mShouldSync && mReceiverLock.TryEnterReadLock(mReceiverTimeout))
			{
				try
				{
					if (mRegisteredReceivers.Count > 0)
					{
						mListener.Start();
						result = true;
					}
				}
				finally
				{
					mReceiverLock.ExitReadLock();
				}

			}

			return result;
		}

		void IDataSync.StopService()
		{
			// Agents are signalled before the listener stops, and their cached instances are
			// dropped.
			StopReceivers();
			StopRouters();

			mListener.Stop();
		}

		private void StopReceivers()
		{
			if (mReceiverLock.TryEnterReadLock(mReceiverTimeout))
			{
				try
				{
					foreach (var agent in mReceiverInstances.Values)
					{
						agent.StopSignal();
					}
				}
				catch (Exception ex)
				{
					LOG.Error(ex);
				}
				finally
				{
					// Cleared even when a StopSignal throws, so later lookups create fresh agents;
					// the error is only logged.
					mReceiverInstances.Clear();
					mReceiverLock.ExitReadLock();
				}
			}
		}

		private void StopRouters()
		{
			if (mRouterLock.TryEnterReadLock(mRouterTimeout))
			{
				try
				{
					foreach (var agent in mRouterInstances.Values)
					{
						agent.StopSignal();
					}
				}
				catch (Exception ex)
				{
					LOG.Error(ex);
				}
				finally
				{
					mRouterInstances.Clear();
					mRouterLock.ExitReadLock();
				}
			}
		}


		/// <summary>
		/// Hands each segment to the listener in list order; an empty list does nothing.
		/// </summary>
		public void ProcessMessageSegments(List<MessageSegment> msgSegments)
		{
			foreach (var segment in msgSegments)
			{
				mListener.Process(segment);
			}
		}

		public void FlushMessageSegmentProcessor()
		{
			mListener.Flush();
		}

		#endregion

		#region Register Client App

		public void RegisterApp(string appID, string userID)
		{
			((IDataSync)this).RegisterApp(appID, userID, null);
		}

		/// <summary>
		/// Does nothing at all when sync is off; a null coordinator leaves any earlier coordinator
		/// in place.
		/// </summary>
		public void RegisterApp(string appID, string userID, Type coordinator)
		{
			if (mShouldSync)
			{
				mListener.RegisterApp(appID, userID);

				if (coordinator != null)
				{
					mTransactionCoordinator = coordinator;
				}
			}
		}

		#endregion 

		#region Conflict Handling

		/// <summary>
		/// Builds both sides of a conflict for one object from stored Change segments in Conflict
		/// status: the client's own outbound segments and the server's failed inbound ones, each
		/// merged into one segment by the listener's composite strategies.
		/// </summary>
		Boolean IDataSync.LoadConflict(Guid objectKey, out string agentID, out string userID, out int version, out Dictionary<string, string> myChanges, out Dictionary<string, string> serverChanges, out IChangeAgent agent)
		{
			Boolean result = false;

			// get the message segments for this conflict where this client is the sender
			List<MessageSegment> mySegments = MessageSegment.GetSegments(true, objectKey, new List<RefData<SegmentType>> { SegmentType.Change }, new List<RefData<SegmentStatus>> { SegmentStatus.Conflict });

			// get the message segments for this conflict where the server failed to process
			List<MessageSegment> failedSegments = MessageSegment.GetSegments(false, objectKey, new List<RefData<SegmentType>> { SegmentType.Change }, new List<RefData<SegmentStatus>>() { SegmentStatus.Conflict });

			MessageSegment myMsgSegment = mListener.CompMasterOutboundStrategy.CompositeSegments(mySegments);
			MessageSegment serverMsgSegment = mListener.CompMasterInboundStrategy.CompositeSegments(failedSegments);

			// Both sides must be present; otherwise every out value is null, version is -1 and
			// false is returned. Agent and user come from the client's side, the version from the
			// server's side.
			if (myMsgSegment != null && serverMsgSegment != null)
			{
				result = true;

				agentID = myMsgSegment.AgentID;
				agent = this.GetProcessor(agentID);
				userID = myMsgSegment.UserID;
				version = serverMsgSegment.Version;
				myChanges = myMsgSegment.Changes.ToDictionary(item => item.Key, item => item.Value);
				serverChanges = serverMsgSegment.Changes.ToDictionary(item => item.Key, item => item.Value);
			}
			else
			{
				agentID = null;
				agent = null;
				userID = null;
				version = -1;
				myChanges = null;
				serverChanges = null;
			}

			return result;
		}

		/// <summary>
		/// Deletes the stored conflict segments, writes the resolved values through the agent's
		/// processor at the given version, then posts them as an Update with no transaction.
		/// </summary>
		void IDataSync.ResolveConflict(string agentID, string userID, Guid objectKey, int version, Dictionary<string, string> changes)
		{
			// Delete the conflict failures from inbound queue
			List<MessageSegment> failedSegments = MessageSegment.GetSegments(
				agentID,
				new List<string>() { userID },
				objectKey,
				null,
				new List<RefData<SegmentType>> { SegmentType.Change },
				new List<RefData<SegmentStatus>>() { SegmentStatus.Conflict });

			MessageSegment.DeleteFromDatabase(failedSegments);

			// Update resolved data
			IChangeAgent processor = this.GetProcessor(agentID);
			processor.ApplyChanges(objectKey, changes, version);

			// Post Message
			this.PostChangesInternal(agentID, userID, objectKey, version, changes, null, -1, 0, ActionType.Update);
		}

		#endregion 

		#region Events

		/// <summary>
		/// Backing delegates for the interface events; each add and remove goes through
		/// _syncObject, so concurrent subscribers don't overwrite each other.
		/// </summary>
		event TransferInProgressHandler transmitInProgress;

		event TransferInProgressHandler IDataSync.TransmitInProgress
		{
			add { lock (_syncObject) { transmitInProgress += value; } }
			remove { lock (_syncObject) { transmitInProgress -= value; } }
		}

		event TransferInProgressHandler transmitComplete;

		event TransferInProgressHandler IDataSync.TransmitComplete
		{
			add { lock (_syncObject) { transmitComplete += value; } }
			remove { lock (_syncObject) { transmitComplete -= value; } }
		}

		event TransferInProgressHandler receiveInProgress;

		event TransferInProgressHandler IDataSync.ReceiveInProgress
		{
			add { lock (_syncObject) { receiveInProgress += value; } }
			remove { lock (_syncObject) { receiveInProgress -= value; } }
		}

		event TransferInProgressHandler receiveComplete;

		event TransferInProgressHandler IDataSync.ReceiveComplete
		{
			add { lock (_syncObject) { receiveComplete += value; } }
			remove { lock (_syncObject) { receiveComplete -= value; } }
		}

		event DataSyncCompleteHandler syncComplete;

		event DataSyncCompleteHandler IDataSync.ObjectDataSyncComplete
		{
			add { lock (_syncObject) { syncComplete += value; } }
			remove { lock (_syncObject) { syncComplete -= value; } }
		}

		event ConflictFoundHandler conflictFound;

		event ConflictFoundHandler IDataSync.ConflictFound
		{
			add { lock (_syncObject) {conflictFound += value; } }
			remove { lock (_syncObject) {conflictFound -= value; } }
		}

		event ConflictResolvedHandler conflictResolved;


		internal void OnTransferInProgress()
		{
		}

		/// <summary>
		/// Raised synchronously; the conflict text is fetched from the agent's processor only when
		/// someone is subscribed.
		/// </summary>
		internal void OnConflictFound(string agentID, Guid objectKey)
		{
			if (this.conflictFound != null)
			{
				IChangeAgent processor = this.GetProcessor(agentID);
				this.conflictFound(objectKey, processor.GetConflictText(objectKey));
			}
		}

		/// <summary>
		/// Works like OnConflictFound but starts the handlers with BeginInvoke and returns without
		/// waiting; the conflict text is still fetched on the caller's thread.
		/// </summary>
		internal void OnConflictFoundAsync(string agentID, Guid objectKey)
		{
			if (this.conflictFound != null)
			{
				IChangeAgent processor = this.GetProcessor(agentID);
				this.conflictFound.BeginInvoke(objectKey, processor.GetConflictText(objectKey), null, null);
			}
		}

		internal void OnConflictResolved(Guid objectKey)
		{
			if (this.conflictResolved != null)
			{
				this.conflictResolved(objectKey);
			}
		}

		internal void OnConflictResolvedAsync(Guid objectKey)
		{
			if (this.conflictResolved != null)
			{
				this.conflictResolved.BeginInvoke(objectKey, null, null);
			}
		}

		#endregion

		#region Post Message (Inventory)

		/// <summary>
		/// A server-side inventory request uses the fixed agent ID Inventory, no object key and
		/// version 0.
		/// </summary>
		void IDataSyncServer.PostInventory(String userID)
		{
			PostInventoryInternal("Inventory", userID, null, 0);
		}

		/// <summary>
		/// Queued on the thread pool; the method returns before the post is made.
		/// </summary>
		void IDataSyncServer.PostInventoryAsync(String userID)
		{
			ThreadPool.QueueUserWorkItem(delegate { PostInventoryInternal("Inventory", userID, null, 0); });
		}

		void IDataSync.PostInventoryResponse(string agentID, string userID, Guid objectKey, int sourceVersion)
		{
			PostInventoryInternal(agentID, userID, objectKey, sourceVersion);
		}

		void IDataSync.PostInventoryResponseAsync(string agentID, string userID, Guid objectKey, int sourceVersion)
		{
			ThreadPool.QueueUserWorkItem(delegate { PostInventoryInternal(agentID, userID, objectKey, sourceVersion); });
		}

		/// <summary>
		/// Shared by the inventory request and response paths; only a response carries a real
		/// agent, object key and version.
		/// </summary>
		private void PostInventoryInternal(string agentID, string userID, Guid? objectKey, int sourceVersion)
		{
			this.mListener.Poster.PostInventory(agentID, userID, objectKey, sourceVersion);
		}

        #endregion

        #region Post Message (EndOFSequence)

        void IDataSync.PostEndofSequence(string agentId, string userId, Guid sequenceId)
        {
            mListener.Poster.PostEndofSequence(agentId, userId, sequenceId);
        }

        void IDataSync.PostEndofSequenceAsync(string agentId, string userId, Guid sequenceId)
        {
            // Runs the synchronous PostEndofSequence on a pool thread.
            ThreadPool.QueueUserWorkItem(delegate { ((IDataSync)this).PostEndofSequence(agentId, userId, sequenceId); });
        }

        #endregion 

		#region Post Message (Changes)

		/// <summary>
		/// A delete carries version 0 and no changes; a null transaction, sequence -1 and count 0
		/// are the no-transaction values used by every non-transactional post.
		/// </summary>
		void IDataSync.PostDelete(string agentID, String userID, Guid objectKey)
		{
			PostChangesInternal(agentID, userID, objectKey, 0, null, null, -1, 0, ActionType.Delete);
		}

		void IDataSync.PostDeleteAsync(string agentID, String userID, Guid objectKey)
		{
			ThreadPool.QueueUserWorkItem(delegate { PostChangesInternal(agentID, userID, objectKey, 0, null, null, -1, 0, ActionType.Delete); });
		}

		/// <summary>
		/// Without an explicit action type the post is marked Unknown.
		/// </summary>
		void IDataSync.PostChanges(string agentID, String userID, Guid objectKey, int sourceVersion, Dictionary<string, string> changes)
		{
			PostChangesInternal(agentID, userID, objectKey, sourceVersion, changes, null, -1, 0, ActionType.Unknown);
		}

		void IDataSync.PostChanges(string agentID, String userID, Guid objectKey, int sourceVersion, Dictionary<string, string> changes, RefData<ActionType> workType)
		{
			PostChangesInternal(agentID, userID, objectKey, sourceVersion, changes, null, -1, 0, workType);
		}

		void IDataSync.PostChanges(string agentID, String userID, Guid objectKey, int sourceVersion, Dictionary<string, string> changes, RefData<ActionType> workType, Guid transactionID, Int32 sequence, Int32 transactionCount)
		{
			PostChangesInternal(agentID, userID, objectKey, sourceVersion, changes, transactionID, sequence, transactionCount, workType);
		}

		/// <summary>
		/// Turns the changes into a Change set, with null or empty input giving an empty set, then
		/// posts according to the role.
		/// </summary>
		private void PostChangesInternal(string agentID, String userID, Guid objectKey, int sourceVersion, Dictionary<string, string> changes, Guid? transactionID, Int32 sequence, Int32 transactionCount, RefData<ActionType> action)
		{
			HashSet<Change> changesList = new HashSet<Change>();
			if (changes != null && changes.Count > 0)
			{
				foreach (var change in changes)
				{
					changesList.Add(new Change(change.Key, change.Value));
				}
			}

			if (this.IsClient)
			{
				// send message to be routed to the server
				this.mListener.Poster.PostChanges(agentID, userID, objectKey, sourceVersion, changesList, action, transactionID, sequence, transactionCount);
			}
			else
			{
				// route message to downstream clients
				List<String> recepients = DataSyncController.InstanceIntern.GetRouter(agentID).GetDistributionList(objectKey);
				// Posts once per recipient, addressing each copy to that user instead of userID;
				// an empty distribution list posts nothing.
				foreach (var user in recepients)
				{
					this.mListener.Poster.PostChanges(agentID, user, objectKey, sourceVersion, changesList, action, transactionID, sequence, transactionCount);
				}
			}
		}

        #endregion 

		#region Security

		Boolean IDataSync.IsClient
		{
			get { return this.mIsClient; }
		}

		Boolean IDataSync.IsServer
		{
			get { return !this.mIsClient; }
		}

		internal Boolean IsClient
		{
			get { return this.mIsClient; }
		}

		internal Boolean IsServer
		{
			get { return !this.mIsClient; }
		}
		
		/// <summary>
		/// Uses the client's default-grant handler or the server's session-check handler, whichever
		/// the constructor picked by role.
		/// </summary>
		Boolean IDataSync.SecurityCheck(String userID)
		{
			return postingSecurityCheck.ProcessAccessCheck(userID);
		}

		#endregion 

		#region Register Agent

		void IDataSync.RegisterChangeAgent(string agentID, Type receiver, bool doesInventory)
		{
			this.RegisterAgent(agentID, receiver, doesInventory, null, null);
		}

		void IDataSync.RegisterChangeAgent(string agentID, Type receiver, bool doesInventory, Type router)
		{
			this.RegisterAgent(agentID, receiver, doesInventory, router, null);
		}

		void IDataSync.RegisterChangeAgent(string agentID, Type receiver, bool doesInventory, Type router, Type conflictHelper)
		{
			this.RegisterAgent(agentID, receiver, doesInventory, router, conflictHelper);
		}

		/// <summary>
		/// Each non-null type is registered on its own, so a router can be added without a
		/// receiver; with sync off the whole call throws SyncNotActiveException before anything is
		/// registered.
		/// </summary>
		private void RegisterAgent(string agentID, Type receiver, bool doesInventory, Type router, Type conflictHelper)
		{
			if (mShouldSync)
			{
				if (receiver != null)
				{
					this.RegisterReceiver(agentID, receiver, doesInventory);
				}

				if (router != null)
				{
					this.RegisterRouter(agentID, router);
				}

				if (conflictHelper != null)
				{
					this.RegisterHelper(agentID, conflictHelper);
				}
			}
			else
			{
				throw new Exceptions.SyncNotActiveException(String.Format("Attempt to register agents while service is turned off. agent={0}", agentID));
			}
		}

		private void RegisterHelper(string agentID, Type conflictHelper)
		{
			// Only one thread holds the upgradeable read at a time, so no other registration can
			// slip in between the key check and the add. A second registration for the same agent
			// is ignored, and the first type stays.
			if (mHelperLock.TryEnterUpgradeableReadLock(mHelperTimeout))
			{
				try
				{
					if (!mRegisteredHelpers.ContainsKey(agentID) && conflictHelper != null)
					{
						mHelperLock.EnterWriteLock();
						try
						{
							mRegisteredHelpers.Add(agentID, conflictHelper);
						}
						finally
						{
							mHelperLock.ExitWriteLock();
						}

					}
				}
				finally
				{
					mHelperLock.ExitUpgradeableReadLock();
				}
			}
			else
			{
				throw new HelperListLockedException(String.Format("time out trying to read helper lists. agent={0}", agentID));
			}
		}

		private void RegisterRouter(string agentID, Type router)
		{
			// Uses the same pattern as RegisterHelper: the first router registered for an agent
			// wins, and later ones are dropped silently.
			if (mRouterLock.TryEnterUpgradeableReadLock(mRouterTimeout))
			{
				try
				{
					if (!mRegisteredRouters.ContainsKey(agentID) && router != null)
					{
						mRouterLock.EnterWriteLock();
						try
						{
							mRegisteredRouters.Add(agentID, router);
						}
						finally
						{
							mRouterLock.ExitWriteLock();
						}
					}
				}
				finally
				{
					mRouterLock.ExitUpgradeableReadLock();
				}
			}
			else
			{
				throw new RouterListLockedException(String.Format("time out trying to read list of routers. agent={0}", agentID));
			}
		}

		private void RegisterReceiver(string agentID, Type receiver, bool doesInventory)
		{
			if (mReceiverLock.TryEnterUpgradeableReadLock(mReceiverTimeout))
			{
				try
				{
					if (!mRegisteredReceivers.ContainsKey(agentID) && receiver != null)
					{
						ReceiverInfo ri = new ReceiverInfo();
						ri.ReceiverType = receiver;
						ri.AgentID = agentID;
						ri.DoesInventory = doesInventory;

						mReceiverLock.EnterWriteLock();
						try
						{
							mRegisteredReceivers.Add(agentID, ri);
						}
						finally
						{
							mReceiverLock.ExitWriteLock();
						}
					}
					else
					{
						// RegisterAgent only passes a non-null receiver, so reaching here means
						// the ID already exists: the same type again is accepted, and a different
						// type throws.
						if (receiver != mRegisteredReceivers[agentID].ReceiverType)
						{
							throw new ArgumentException(String.Format("agentID '{0}' is already registered and cannot be registered under two different types.", agentID), "agentID");
						}
					}
				}
				finally
				{
					mReceiverLock.ExitUpgradeableReadLock();
				}
			}
			else
			{
				throw new ReceiverListLockedException(String.Format("time out trying to read list of registered receivers. agent={0}", agentID));
			}
		}

		void IDataSync.UnRegister(string agentID)
		{
			// Each table is cleared under its own write lock; if the receiver lock isn't had
			// within 300 ms, that table is left as is without error.
			if (mReceiverLock.TryEnterWriteLock(mReceiverTimeout))
			{
				this.mRegisteredReceivers.Remove(agentID);
				this.mReceiverInstances.Remove(agentID);

				mReceiverLock.ExitWriteLock();
			}

			if (mRouterLock.TryEnterWriteLock(mRouterTimeout))
			{
				this.mRegisteredRouters.Remove(agentID);
				this.mRouterInstances.Remove(agentID);

				mRouterLock.ExitWriteLock();
			}

			if (mHelperLock.TryEnterWriteLock(mHelperTimeout))
			{
				this.mRegisteredHelpers.Remove(agentID);

				mHelperLock.ExitWriteLock();
			}

			// With no receivers left the listener stops; StartService then returns false until a
			// receiver is registered again.
			if (mRegisteredReceivers.Count == 0)
			{
				this.mListener.Stop();
			}
		}

		void IDataSync.RegisterTransactionCoordinator(Type coordinator)
		{
			mTransactionCoordinator = coordinator;
		}

		void IDataSync.UnRegisterTransactionCoordinator()
		{
			mTransactionCoordinator = null;
		}

		#endregion 

		#region Get Objects

		public IChangeAgent GetProcessor(string agentID)
		{
			return GetProcessor(agentID, null);
		}

		/// <summary>
		/// Maps the ID through GetChangeAgent, then returns the cached instance or creates one from
		/// the registered type and caches it. Null comes back for an unknown agent or a lock
		/// timeout. If creation throws, the registration is removed, so later calls for that agent
		/// also return null.
		/// </summary>
		public IChangeAgent GetProcessor(string agentID, Dictionary<string, string> changes)
		{
			IChangeAgent result = null;
			if (mReceiverLock.TryEnterUpgradeableReadLock(mReceiverTimeout))
			{
				try
				{
					agentID = GetChangeAgent(agentID, changes);
					if (mReceiverInstances.ContainsKey(agentID))
					{
						result = mReceiverInstances[agentID];
					}
					else if (mRegisteredReceivers.ContainsKey(agentID))
					{
						try
						{
							mReceiverLock.EnterWriteLock();

							// The cast gives null for a type that isn't an IChangeAgent, and that
							// null is cached like a real instance.
							result = Activator.CreateInstance(mRegisteredReceivers[agentID].ReceiverType) as IChangeAgent;
							mReceiverInstances.Add(agentID, result);
						}
						catch (Exception ex)
						{
							LOG.Warn(ex);
							mRegisteredReceivers.Remove(agentID);
						}
						finally
						{
							mReceiverLock.ExitWriteLock();
						}
					}
				}
				finally
				{
					mReceiverLock.ExitUpgradeableReadLock();
				}
			}

			return result;
		}

		private string GetChangeAgent(string agentID, Dictionary<string, string> changes)
		{
			// Example: Content with changes {Channels} becomes ChannelToContent, while Content
			// with {Channels, Title} or with null changes stays Content.
			if (agentID == "Content" && changes != null && changes.Count() == 1 && changes.ContainsKey("Channels"))
			{
				return "ChannelToContent";
			}
			else
			{
				return agentID;
			}
		}

		internal IRoutable GetRouter(string agentID)
		{
			IRoutable result = null;

			// Takes the write lock at once because a miss adds to the instance cache; the same
			// create-once and remove-on-failure rules as GetProcessor apply.
			mRouterLock.EnterWriteLock();
			try
			{
				if (mRouterInstances.ContainsKey(agentID))
				{
					result = mRouterInstances[agentID];
				}
				else if (mRegisteredRouters.ContainsKey(agentID))
				{
					try
					{
						result = Activator.CreateInstance(mRegisteredRouters[agentID]) as IRoutable;

						mRouterInstances.Add(agentID, result);
					}
					catch (Exception ex)
					{
						LOG.Warn(ex);
						mRegisteredRouters.Remove(agentID);
					}
				}
			}
			finally
			{
				mRouterLock.ExitWriteLock();
			}

			return result;
		}

		internal IDataSyncTransactionCoordinator GetTransCoordinator()
		{
			IDataSyncTransactionCoordinator result = null;

			try
			{
				// A null coordinator type makes CreateInstance throw ArgumentNullException, which
				// is logged, and null is returned.
				result = Activator.CreateInstance(this.mTransactionCoordinator) as IDataSyncTransactionCoordinator;
			}
			catch (Exception ex)
			{
				LOG.Warn(ex);
			}

			return result;
		}

		/// <summary>
		/// Returns the agent IDs of receivers registered without inventory, or an empty list when
		/// there are none.
		/// </summary>
		internal List<string> BuildAgentList()
		{
			List<string> result = new List<string>();

			lock (_syncObject)
			{
				var agents = from agent in mRegisteredReceivers.Values
							 where !agent.DoesInventory
							 select agent.AgentID;

				if (agents.Count() > 0)
				{
					result = agents.ToList();
				}
			}

			return result;
		}

		/// <summary>
		/// The complement of BuildAgentList: the IDs of receivers registered with doesInventory
		/// true, or an empty list when there are none.
		/// </summary>
		internal List<string> InventoryProcessors
		{
			get
			{
				List<string> result = new List<string>();

				var processors = from procs in mRegisteredReceivers.Values
								 where procs.DoesInventory
								 select procs.AgentID;

				if (processors.Count() > 0)
				{
					result = processors.ToList();
				}

				return result;
			}
		}

		#endregion

	}
}
