using AVAIL.Infrastructure.Interfaces;
using System.Collections.Generic;

namespace Hydrogen.Net.Core.Authorization
{
    /// <summary>
    /// Asks whether ContentCount items (Content, when the caller has them) may be indexed into the
    /// target channel.
    /// </summary>
    public class IndexContentAuthArgs : IAuthorizationArgs
    {
        public ILocalCredentials Credentials { get; set; }

        public IChannel TargetChannel { get; set; }

        public IEnumerable<IContent> Content { get; set; }

        public int ContentCount { get; set; }
    }
}
