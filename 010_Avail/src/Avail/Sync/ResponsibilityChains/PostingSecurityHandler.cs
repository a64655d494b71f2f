/*
 * Base of a chain of access checks in which each handler decides whether to pass the user on to
 * the next one. ProcessAccessCheck calls HandleRequest directly and does not consult CanHandle.
 */
using System.Linq;

namespace Avail.Sync.ResponsibilityChains
{
    internal abstract class PostingSecurityHandler
    {
        protected PostingSecurityHandler _nextHandler;
        public abstract bool CanHandle(string userID);
        protected abstract bool HandleRequest(string userID);
        public bool ProcessAccessCheck(string userID)
        {
            return this.HandleRequest(userID);
        }
        /// <summary>
        /// Walks recursively to the last handler and attaches the new one there, so handlers run in
        /// the order they were appended.
        /// </summary>
        public void Append(PostingSecurityHandler lastHandler)
        {
            if (this._nextHandler == null)
            {
                this._nextHandler = lastHandler;
            }
            else
            {
                this._nextHandler.Append(lastHandler);
            }
        }
    }
}
