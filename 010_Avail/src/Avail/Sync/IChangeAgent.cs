using System;
using System.Collections.Generic;
using AVAIL.Infrastructure;
using AVAIL.Infrastructure.Interfaces;

namespace Avail.Sync
{
	/// <summary>
	/// Defines an interface for an object that participates in application
	/// data synchronization.
	/// </summary>
	public interface IChangeAgent
	{
		IObjectProvider ObjectProvider { get; }

		/// <summary>
		/// Create a message representing the full specified object (without any changes)
		/// and post it to the server.
		/// </summary>
		/// <param name="objectKey">The object to load, instantiate, and send to the server</param>
		void PostFullObjectAsChanges(Guid objectKey, string userID);
		/// <summary>
		/// Catalog overloads; the userID form maps object keys to versions.
		/// </summary>
		void Catalog();
		void CatalogAsync();
		Dictionary<Guid, int> Catalog(string userID);

		/// <summary>
		/// Current object version; the server merge step treats -1 as matching version 0 segments.
		/// </summary>
		int GetVersion(Guid objectKey);

		void DeleteObject(Guid objectKey);
		/// <summary>
		/// Deletion variant carrying account, user and optional changes.
		/// </summary>
		void DeleteObject(Guid accountId, string userId, Guid objectKey, Dictionary<string, string> changes = null);

		void DeleteObjectAsync(Guid objectKey);

		string GetConflictText(Guid objectKey);
		/// <summary>
		/// Builds the conflicting object from the incoming changes.
		/// </summary>
		Object GetConflictObject(Guid objectKey, Dictionary<string, string> changes);

		void ApplyChanges(Guid accountId, string userId, Guid objectKey, Dictionary<string, string> changes);

		void ApplyChanges(Guid objectKey, Dictionary<string, string> changes);
		void ApplyChangesAsync(Guid objectKey, Dictionary<string, string> changes);

		/// <summary>
		/// Overloads with a version or transaction coordinator.
		/// </summary>
		void ApplyChanges(Guid objectKey, Dictionary<string, string> changes, int version);
		void ApplyChangesAsync(Guid objectKey, Dictionary<string, string> changes, int version);

		/// <summary>
		/// The coordinator collects changes for one commit.
		/// </summary>
		void ApplyChanges(Guid objectKey, Dictionary<string, string> changes, int version, IDataSyncTransactionCoordinator trans);
		void ApplyChangesAsync(Guid objectKey, Dictionary<string, string> changes, int version, IDataSyncTransactionCoordinator trans);

		void ApplyChanges(Guid objectKey, Dictionary<string, string> changes, IDataSyncTransactionCoordinator trans);
		void ApplyChangesAsync(Guid objectKey, Dictionary<string, string> changes, IDataSyncTransactionCoordinator trans);

		string ConflictMessage { get; }
		/// <summary>
		/// Asks the agent to stop outstanding work.
		/// </summary>
		void StopSignal();
		string AgentID { get; }
	}
}
