/*
 * A posting security handler that supports neither check, so any chain that reaches it throws
 * NotSupportedException.
 */
using System;

namespace Avail.Sync.ResponsibilityChains
{
    internal class AuthenticateCredentialsPostingHandler : PostingSecurityHandler
    {
        public override bool CanHandle(string userID)
        {
            throw new NotSupportedException();
        }

        protected override bool HandleRequest(string userID)
        {
            throw new NotSupportedException();
        }
    }
}
