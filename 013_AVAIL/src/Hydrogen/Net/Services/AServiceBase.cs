using System;
using System.Threading;
using System.Threading.Tasks;
using AVAIL.Infrastructure.Interfaces;
using Avail.WebAPI.SDK.Clients;
using Avail.WebAPI.SDK.Exceptions;
using Common.Logging;

namespace Hydrogen.Net.Services
{
    /// <summary>
    /// Base for back-end services; one static logger named "Hydrogen.Net" is shared by all
    /// subclasses.
    /// </summary>
    public abstract class AServiceBase
    {
        #region fields
        protected static readonly ILog LOG = LogManager.GetLogger("Hydrogen.Net");
        #endregion

        #region properties
        /// <summary>
        /// The login service the web clients renew their token through.
        /// </summary>
        protected ILoginService AuthenticationService { get; }
        #endregion

        #region constructors
        protected AServiceBase()
        {
        }

        protected AServiceBase(ILoginService loginService)
        {
            AuthenticationService = loginService;
        }
        #endregion

        #region methods
        /// <summary>
        /// No-op by default; subclasses holding a connection override it.
        /// </summary>
        public virtual void Disconnect()
        {

        }
        public void Dispose() { }

        /// <summary>
        /// A fresh client on the current local credentials, so a new sign-in applies to the next call.
        /// </summary>
        protected AvailClient Clients()
        {
            return new AvailClient(AuthenticationService, ApplicationContext.LocalCredentials.ClaimsIdentity);
        }

        /// <summary>
        /// Runs the work on the thread pool, without opening a database session for it.
        /// </summary>
        protected Task<T> StartNewNoDB<T>(Func<T> work)
        {
            return Task.Factory.StartNew(work, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default);
        }

        /// <summary>
        /// Runs the work on the thread pool, without opening a database session for it.
        /// </summary>
        protected Task StartNewNoDB(Action work)
        {
            return Task.Factory.StartNew(work, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default);
        }

        /// <summary>
        /// Runs the web call; false, and logged, when the server refuses it.
        /// </summary>
        protected async Task<bool> SucceedsAsync(Func<Task> call)
        {
            try
            {
                await call().ConfigureAwait(false);
                return true;
            }
            catch (AvailWebException e)
            {
                LogAvailWebException(e);
                return false;
            }
        }

        /// <summary>
        /// Logs a failed web call with its status.
        /// </summary>
        protected void LogAvailWebException(AvailWebException exception)
        {
            LOG.ErrorFormat("Web request failed with status {0} {1} ({2}): {3}", (int)exception.StatusCode, exception.StatusDescription, exception.ResponseStatus, exception.Message);
        }
        #endregion
    }
    public abstract class ACompositeServiceBase : AServiceBase
    {
        protected abstract void AssignSessionToServices();
    }
}
