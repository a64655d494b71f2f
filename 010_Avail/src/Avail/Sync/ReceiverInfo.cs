using System;

namespace Avail.Sync
{
	/// <summary>
	/// A registered change agent: its id, the type created to handle its changes, and whether it
	/// takes part in inventory.
	/// </summary>
	public class ReceiverInfo
	{
		public string AgentID { get; set; }
		public Type ReceiverType { get; set; }
		public bool DoesInventory { get; set; }
	}
}
