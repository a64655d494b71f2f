/*
 * Builds the StreamServer record for this machine and keeps its id in the stream configuration.
 * Because GetServerId reuses a saved id, the machine keeps the same server identity across runs.
 */
using Avail.Stream.Infrastructure.Configuration;
using System;

namespace Avail.Stream.Helpers
{
    public static class StreamServerHelper
    {
        /// <summary>
        /// The FQDN becomes Name and the bare host name becomes DisplayName; the record starts with
        /// no warning.
        /// </summary>
        public static StreamServer CreateStreamServer()
        {
            string fqdn = NetworkIdentifierHelper.GetFQDN();
            string hostName = NetworkIdentifierHelper.GetHostName();
            Guid serverId = GetServerId();

            return new StreamServer()
            {
                Id = serverId,
                DisplayName = hostName,
                HasWarning = false,
                Name = fqdn,
                WarningMessage = "None"
            };
        }

        /// <summary>
        /// Only the Id is written to configuration before Save. StreamService passes the server
        /// returned by the API here, so the stored id is the one the backend answered with.
        /// </summary>
        public static void PersistServerStream(StreamServer streamServer)
        {
            StreamConfigurationSectionHandler.Instance.ServerId = streamServer.Id;
            StreamConfigurationSectionHandler.Instance.Save();
        }

        private static Guid GetServerId()
        {
            // Guid.Empty means no id has been saved yet, and only then is a new Guid made.
            if (StreamConfigurationSectionHandler.Instance.ServerId != Guid.Empty)
            {
                return StreamConfigurationSectionHandler.Instance.ServerId;
            }

            return Guid.NewGuid();
        }
    }
}
