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

        #region methods
        /// <summary>
        /// No-op by default; subclasses holding a connection override it.
        /// </summary>
        public virtual void Disconnect()
        {

        }
        public void Dispose() { }
        #endregion
    }
    public abstract class ACompositeServiceBase : AServiceBase
    {
        protected abstract void AssignSessionToServices();
    }
}
