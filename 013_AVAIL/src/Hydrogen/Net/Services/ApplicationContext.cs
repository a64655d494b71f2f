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

        /// <summary>
        /// The channel shown in the desktop's channel view (null when none is), the palette shown
        /// in its palette view, and which main region is on screen.
        /// </summary>
        public static IChannel Channel { get; set; }
        public static AVAIL.Infrastructure.Models.Palette Palette { get; set; }
        public static AVAIL.Infrastructure.MainRegionMode MainRegionMode { get; set; }

        /// <summary>
        /// Named session values (e.g. "CurrentChannel") that have no property of their own.
        /// </summary>
        public static void SetProperty(string name, object value)
        {
            lock (_properties)
            {
                _properties[name] = value;
            }
        }



        #endregion

        #region fields
        /// <summary>
        /// Starts as a fresh LocalCredentials, so it is non-null until a caller assigns null.
        /// </summary>
        private static ILocalCredentials _localCredentials = new LocalCredentials();
        private static string _idToken;
        private static readonly System.Collections.Generic.Dictionary<string, object> _properties = new System.Collections.Generic.Dictionary<string, object>();
        public static Application Application { get; set; }
        #endregion

    }
}
