using Avail.Sync.Session;

namespace Avail.Sync.ResponsibilityChains
{
    internal class SessionCheckSecurityHandler : PostingSecurityHandler
    {
        public override bool CanHandle(string userID)
        {
            return true;
        }

        /// <summary>
        /// An inactive session returns false without consulting later handlers. With no next
        /// handler, an active session alone grants access.
        /// </summary>
        protected override bool HandleRequest(string userID)
        {
            // 1. Check with the session manager whether the requestor's session is active
            var canContinue = SessionManager.Instance.IsSessionActive(userID);

            // 2. If the status is true then call the next handler if not false
            if (canContinue && _nextHandler != null)
                canContinue = _nextHandler.ProcessAccessCheck(userID);

            return canContinue;
        }
    }
}
