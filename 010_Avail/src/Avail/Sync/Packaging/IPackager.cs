/*
 * Declares a packaging service that runs jobs and reports updates, completion and unhandled
 * exceptions through events. Callers start it, optionally with auto-reset, and shut it down.
 */
using System;
using AVAIL.Infrastructure;
using AVAIL.Infrastructure.Interfaces;

namespace Avail.Sync.Packaging
{
	public delegate void JobUpdatedHandler(JobArgs args);
	public delegate void JobCompletedHandler(Guid jobID);
	public delegate void UnhandledExceptionHandler(Object sender, Exception args);

	public interface IPackager
	{
		event JobCompletedHandler JobCompleted;
		event JobUpdatedHandler JobUpdated;
		event UnhandledExceptionHandler UnhandledException;

		void StartService();
		void StartService(bool autoReset);
		void Shutdown();
    }
}
