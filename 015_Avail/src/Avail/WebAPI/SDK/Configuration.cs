/*
 * Holds the base addresses and default timeout the SDK uses to reach the web, auth and SignalR
 * services. It also chooses between remote and local v2 addresses. Two private flags select the
 * address: `GetV2BaseAddress` and `GetV2AuthBaseAddress` return the remote URI while their flag is
 * false. The URI fields are public and static but not readonly, so a reassignment is seen by every
 * later call.
 */
using System;

namespace Avail.WebAPI.SDK
{
	public class Configuration
	{
        /// <summary>
        /// Both flags are static readonly and false, so the local addresses are returned only if
        /// these initialisers change.
        /// </summary>
        private static readonly bool V2_DEBUGLOCAL = false;
        private static readonly bool V2_AUTH_DEBUGLOCAL = false;

        public const int DEFAULT_TIMEOUT = 100000;

        public static Uri AVAIL_WEB_SERVICE = new Uri("https://api.service.example/");

        public static Uri AVAIL_V2_WEB_SERVICE = new Uri("https://api.service.example/");

        public static Uri AVAIL_LOCAL_V2_WEB_SERVICE = new Uri("https://api.service.example/");

        public static Uri AVAIL_V2_AUTH_SERVICE = new Uri("https://api.service.example/");

        public static Uri AVAIL_LOCAL_V2_AUTH_SERVICE = new Uri("https://api.service.example/");

        public static string AVAIL_WEB_SIGNALR = "https://api.service.example/signalr";

        /// <summary>
        /// Reads the field at call time, so reassigning `AVAIL_V2_WEB_SERVICE` before a call
        /// changes the result.
        /// </summary>
        internal static Uri GetV2BaseAddress()
        {
            if (!Configuration.V2_DEBUGLOCAL)
                return Configuration.AVAIL_V2_WEB_SERVICE;
            else
                return Configuration.AVAIL_LOCAL_V2_WEB_SERVICE;
        }

        /// <summary>
        /// Same selection as `GetV2BaseAddress`, but for the auth service and its own flag.
        /// </summary>
        internal static Uri GetV2AuthBaseAddress()
        {
            if (!Configuration.V2_AUTH_DEBUGLOCAL)
                return Configuration.AVAIL_V2_AUTH_SERVICE;
            else
                return Configuration.AVAIL_LOCAL_V2_AUTH_SERVICE;
        }
	}

}
