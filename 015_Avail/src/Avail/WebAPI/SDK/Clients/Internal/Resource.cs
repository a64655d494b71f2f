/*
 * Holds the one IAvailClient passed to Initialize and returns it from GetClient; before Initialize
 * is called, it returns null.
 */
using System.Diagnostics.CodeAnalysis;

namespace Avail.WebAPI.SDK.Clients.Internal
{
    [ExcludeFromCodeCoverage]
    internal class Resource
    {
        private IAvailClient _client;

        internal void Initialize(IAvailClient client)
        {
            _client = client;
        }

        public IAvailClient GetClient()
        {
            return _client;
        }
    }
}
