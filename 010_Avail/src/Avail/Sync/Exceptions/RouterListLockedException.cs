namespace Avail.Sync.Exceptions
{
	using System;

	/// <summary>
	/// The exception that is thrown when the router list is locked, 
	/// it means that an attempt was made to add / remove to the list 
	/// whilst the timer is active
	/// </summary>
	public class RouterListLockedException : Exception
	{
		/// <summary>
		///		Ctor.
		/// </summary>
		public RouterListLockedException() { }

		/// <exclude />
		/// <summary>
		/// Initializes a new instance of the <see cref="T:Avail.Sync.Exceptions.RouterListLockedException" /> 
		/// class with a specified error message.
		/// </summary>
		/// <param name="message">Fault message</param>
		public RouterListLockedException(string message) : base(message) { }

		/// <exclude />
		/// <summary>
		/// Initializes a new instance of the <see cref="T:Avail.Sync.Exceptions.RouterListLockedException" /> 
		/// class with a specified error message and a reference to the 
		/// inner exception that is the cause of this exception.
		/// </summary>
		/// <param name="message">Fault message</param>
		/// <param name="inner">inner exception</param>
		public RouterListLockedException(string message, Exception inner) : base(message, inner) { }
	}
}
