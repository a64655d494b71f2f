/*
 * Grants access to every user and ends the chain there, without calling any following handler.
 */
namespace Avail.Sync.ResponsibilityChains
{
    internal class DefaultGrantSecurityHandler : PostingSecurityHandler
    {
        public override bool CanHandle(string userID)
        {
            return true;
        }

        protected override bool HandleRequest(string userID)
        {
            return true;
        }
    }
}
