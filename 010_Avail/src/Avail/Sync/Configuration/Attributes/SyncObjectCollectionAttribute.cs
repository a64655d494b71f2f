/*
 * Declares an attribute that can be applied at most once to a property, built on
 * SyncObjectAttribute.
 */
namespace Avail.Sync.Configuration.Attributes
{
	using System;

	/// <summary>
	/// The SyncObjectCollectionAttribute attribute class.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
	public class SyncObjectCollectionAttribute : SyncObjectAttribute
	{
		/// <summary>
		/// Adds nothing of its own; both arguments are passed directly to the SyncObjectAttribute
		/// constructor.
		/// </summary>
		public SyncObjectCollectionAttribute(string agentId, string identifier) : base(agentId, identifier) { }
	}
}
