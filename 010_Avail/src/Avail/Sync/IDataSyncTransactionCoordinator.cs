/*
 * Declares a coordinator that gathers changes per agent and object, then commits them, exposing
 * its user and change count.
 */
using System;
using System.Collections.Generic;

namespace Avail.Sync
{
	public interface IDataSyncTransactionCoordinator
	{
		void AddChange(String agentID, Guid objectKey, int sourceVersion, Dictionary<String, String> changes);
		void Commit();
		String UserID { get; }
		int Count { get; }
	}
}
