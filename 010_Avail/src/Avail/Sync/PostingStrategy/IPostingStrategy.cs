/*
 * Declares how agents post inventory, change and end-of-sequence messages. Each change overload
 * adds to the one before it, first an action type, then transaction details, then a segment
 * status.
 */
using System;
using System.Collections.Generic;
using Avail.Sync.DataStore.RefData;

namespace Avail.Sync.PostingStrategy
{
	internal interface IPostingStrategy
	{
		void PostEndofSequence(String agentId, string userId, Guid sequenceId);
		/// <summary>
		/// The object key is nullable here, unlike in the change posts.
		/// </summary>
		void PostInventory(String agentID, String userID, Guid? ObjectKey, int sourceVersion);
		void PostChanges(String agentID, string userID, Guid objectKey, int sourceVersion, HashSet<Change> changes);
		void PostChanges(String agentID, string userID, Guid objectKey, int sourceVersion,
			HashSet<Change> changes, RefData<ActionType> action);
		/// <summary>
		/// The transaction id is nullable, so the transaction fields can be passed without a
		/// transaction.
		/// </summary>
		void PostChanges(String agentID, string userID, Guid objectKey, int sourceVersion, HashSet<Change> changes,
			RefData<ActionType> action, Guid? transactionID, int sequence, int transactionCount);
		void PostChanges(String agentID, string userID, Guid objectKey, int sourceVersion, HashSet<Change> changes,
			RefData<ActionType> action, Guid? transactionID, int sequence, int transactionCount,
			RefData<SegmentStatus> status);
		void Shutdown();
	}
}
