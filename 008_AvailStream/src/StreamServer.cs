using System;
using AVAIL.Infrastructure;
using Hydrogen.Net.Core.Models;

namespace Avail.Stream
{
    /// <summary>
    /// A machine registered with the service to run stream definitions. Name is the machine's
    /// fully qualified domain name and DisplayName its host name.
    /// </summary>
    public class StreamServer : DomainModel<Guid>, IStreamServer
    {
        public string DisplayName { get; set; }

        public bool HasWarning { get; set; }

        public string Name { get; set; }

        public string WarningMessage { get; set; }

        public Guid AccountId { get; set; }

        /// <summary>
        /// When the server last checked in for its stream definitions (the heartbeat).
        /// </summary>
        public DateTime LastSDCheck { get; set; }

        /// <summary>
        /// The version of the stream assembly that registered the server.
        /// </summary>
        public string StreamVersionNumber { get; set; }
    }
}
