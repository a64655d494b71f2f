/*
 * Reads this machine's host name and its fully qualified name from the IP global properties.
 */
using System;
using System.Net.Sockets;
using System.Net.NetworkInformation;

namespace Avail.Stream.Helpers
{
    internal class NetworkIdentifierHelper
    {
        /// <summary>
        /// Returns the Fully Qualified Domain Name
        /// </summary>
        /// <returns>Machine's FQDN</returns>
        public static string GetFQDN()
        {
            IPGlobalProperties properties = IPGlobalProperties.GetIPGlobalProperties();
            // Trimming dots covers an empty domain: "host" plus "" gives "host." and then "host".
            return ($"{properties.HostName}.{properties.DomainName}").Trim('.');
        }


        public static string GetHostName()
        {
            return IPGlobalProperties.GetIPGlobalProperties().HostName;
        }
    }
}
