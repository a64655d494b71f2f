namespace Avail.Sync.Exceptions
{
	using System;

	/// <summary>
	/// The exception that is thrown when the receiver list is locked, 
	/// if the Sync Core receiver or helper list is locked it means that 
	/// an attempt to add / remove to the list whilst the timer is active
	/// </summary>
	public class ReceiverListLockedException : Exception
	{
		/// <summary>
		///		Ctor.
		/// </summary>
		public ReceiverListLockedException() { }

		/// <exclude />
		/// <summary>
		/// Initializes a new instance of the <see cref="T:Avail.Sync.Exceptions.ReceiverListLockedException" /> 
		/// class with a specified error message.
		/// </summary>
		/// <param name="message">Fault message</param>
		public ReceiverListLockedException(string message) : base(message) { }

		/// <exclude />
		/// <summary>
		/// Initializes a new instance of the <see cref="T:Avail.Sync.Exceptions.ReceiverListLockedException" /> 
		/// class with a specified error message and a reference to the 
		/// inner exception that is the cause of this exception.
		/// </summary>
		/// <param name="message">Fault message</param>
		/// <param name="inner">inner exception</param>
		public ReceiverListLockedException(string message, Exception inner) : base(message, inner) { }
	}
}
