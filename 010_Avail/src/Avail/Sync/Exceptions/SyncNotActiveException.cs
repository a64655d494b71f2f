namespace Avail.Sync.Exceptions
{
	using System;

	/// <summary>
	/// The exception that is thrown when the sync is trying to send a 
	/// file when Sync is not active, the heartbeat has expired so no messages 
	/// can be sent.
	/// </summary>
	public class SyncNotActiveException : Exception
	{
		/// <summary>
		///		Ctor.
		/// </summary>
		public SyncNotActiveException() { }

		/// <exclude />
		/// <summary>
		/// Initializes a new instance of the <see cref="T:Avail.Sync.Exceptions.SyncNotActiveException" /> 
		/// class with a specified error message.
		/// </summary>
		/// <param name="message">Fault message</param>
		public SyncNotActiveException(string message) : base(message) { }

		/// <exclude />
		/// <summary>
		/// Initializes a new instance of the <see cref="T:Avail.Sync.Exceptions.SyncNotActiveException" /> 
		/// class with a specified error message and a reference to the 
		/// inner exception that is the cause of this exception.
		/// </summary>
		/// <param name="message">Fault message</param>
		/// <param name="inner">inner exception</param>
		public SyncNotActiveException(string message, Exception inner) : base(message, inner) { }
	}
}
