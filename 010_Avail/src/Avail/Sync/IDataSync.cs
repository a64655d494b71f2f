using System;
using System.Collections.Generic;
using AVAIL.Infrastructure;
using AVAIL.Infrastructure.Interfaces.Services;

namespace Avail.Sync
{
	public delegate void DataSyncCompleteHandler(Guid objectKey);
	public delegate void ConflictFoundHandler(Guid objectKey, String objectMessage);
	public delegate void ConflictResolvedHandler(Guid objectKey);
	/// <summary>
	/// Both counts are in bytes; complete never exceeds total.
	/// </summary>
	public delegate void TransferInProgressHandler (long bytesTotal, long bytesComplete);

	public interface IDataSync
	{
    event DataSyncCompleteHandler ObjectDataSyncComplete;
    event ConflictFoundHandler ConflictFound;
    event TransferInProgressHandler TransmitInProgress;
    event TransferInProgressHandler TransmitComplete;
    event TransferInProgressHandler ReceiveInProgress;
    event TransferInProgressHandler ReceiveComplete;
		/// <summary>
		/// Whether this instance acts as client or server.
		/// </summary>
		bool IsClient { get; }
		bool IsServer { get; }

    /// <summary>
    /// Whether synchronisation may currently run.
    /// </summary>
    bool SyncAllowed { get; }

    /// <summary>
    /// Returns the IChangeAgent that handles operations on 
    /// application objects for the given processor id.
    /// </summary>
    IChangeAgent GetProcessor(String processorId);
    /// <summary>
    /// Master service used on the server side.
    /// </summary>
    IMasterService MasterService { get; set; }
    void Init();

    /// <summary>
    /// Ensures that the specified userId is permitted to participate in Data Sync Service.
    /// </summary>
		bool SecurityCheck(String userID);

    /// <summary>
    /// Register an application with the Data Sync Service. Once applications are registered
    /// with the service, they can use it to post changes, and to notify other subscribed 
    /// applications about changes that they need to apply.
    /// </summary>
    void RegisterApp(String appID, String userID);

    /// <summary>
    /// The coordinator type is used for transactional changes.
    /// </summary>
    void RegisterApp(String appID, String userID, Type coordinator);
    void RegisterTransactionCoordinator(Type coordinator);
    void UnRegisterTransactionCoordinator();


		/// <summary>
		/// Registers a change agent type that handles create, update and delete
		/// operations for application objects under the given agent id.
		/// </summary>
    void RegisterChangeAgent(String agentID, Type receiver, bool doesInventory);
    /// <summary>
    /// Router and conflict-helper types are optional extensions of registration.
    /// </summary>
    void RegisterChangeAgent(String agentID, Type receiver, bool doesInventory, Type router);
		void RegisterChangeAgent(String agentID, Type receiver, bool doesInventory, Type router, Type conflictHelper);
		void UnRegister(String agentID);

    /// <summary>
    /// Reports an object's version in response to an inventory request.
    /// </summary>
    void PostInventoryResponse(String agentID, String userID, Guid objectKey, int sourceVersion);
    void PostInventoryResponseAsync(String agentID, String userID, Guid objectKey, int sourceVersion);
    void PostChanges(String agentID, string userID, Guid objectKey, int sourceVersion, Dictionary<String, String> changes);
    void PostChanges(String agentID, string userID, Guid objectKey, int sourceVersion, Dictionary<String, String> changes, DataStore.RefData.RefData<DataStore.RefData.ActionType> workType);
    /// <summary>
    /// Transaction id, sequence and count group changes sent as one transaction.
    /// </summary>
    void PostChanges(String agentID, string userID, Guid objectKey, int sourceVersion, Dictionary<String, String> changes, DataStore.RefData.RefData<DataStore.RefData.ActionType> workType, Guid transactionID, int sequence, int transactionCount);

    void PostDelete(String agentID, string userID, Guid objectKey);
    void PostDeleteAsync(String agentID, string userID, Guid objectKey);
    /// <summary>
    /// Marks the end of a posted sequence.
    /// </summary>
    void PostEndofSequence(String agentId, string userId, Guid sequenceId);
    void PostEndofSequenceAsync(String agentId, string userId, Guid sequenceId);

    /// <summary>
    /// Used to resolve conflicts.
    /// </summary>
    void ResolveConflict(String agentID, String userID, Guid objectKey, int version, Dictionary<String, String> changes);
    /// <summary>
    /// Returns false when no conflict is stored for the key; outputs hold both local and server
    /// changes.
    /// </summary>
    bool LoadConflict(Guid objectKey, out String agentID, out String userID, out int version, 
                      out Dictionary<String, String> myChanges, out Dictionary<String, String> serverChanges, out IChangeAgent agent);
    bool StartService();
    void StopService();
    /// <summary>
    /// Passes received segments to processing; flush drains queued segment work.
    /// </summary>
    void ProcessMessageSegments(List<DataStore.RefData.MessageSegment> msgSegments);
    void FlushMessageSegmentProcessor();
  }
  public interface IDataSyncServer : IDataSync
  {
    /// <summary>
    /// Server-only inventory request for a user.
    /// </summary>
    void PostInventory(String userID);
    void PostInventoryAsync(String userID);
  }
}
