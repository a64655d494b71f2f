using System;
using AVAIL.Infrastructure.Interfaces;
using Hydrogen.Net.Core.Models;

namespace Hydrogen.Net.Services
{
    /// <summary>
    /// Process-wide session state shared by every service; values persist until overwritten and are
    /// not tied to any one window or service instance.
    /// </summary>
    public static class ApplicationContext
    {
        #region Properties
        public static ILocalCredentials LocalCredentials { get { return _localCredentials; } set { _localCredentials = value; } }
        public static string IdToken { get { return _idToken; } set { _idToken = value; } }
        public static Guid PluginId { get; set; }



        #endregion

        #region fields
        /// <summary>
        /// Starts as a fresh LocalCredentials, so it is non-null until a caller assigns null.
        /// </summary>
        private static ILocalCredentials _localCredentials = new LocalCredentials();
        private static string _idToken;
        public static Application Application { get; set; }
        #endregion

    }
}
