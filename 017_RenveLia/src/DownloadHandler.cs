using Avail.Plugin;
using log4net;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;

namespace RenveLia
{
    /// <summary>
    /// Registered handler for received downloads
    /// </summary>
    internal class DownloadHandler : IDownloadHandler
    {

        /// <summary>
        /// Subscribes to application exit events
        /// </summary>
        public DownloadHandler()
        {
            // The static ApplicationExit event keeps a reference to this instance, so it stays
            // alive until the process exits.
            System.Windows.Forms.Application.ApplicationExit += OnApplicationExit;
        }

        /// <summary>
        /// Handler for IDownloadHandler
        /// </summary>
        /// <param name="path">Downloaded file path</param>
        public void OnDownloadComplete(string path)
        {
            Log.InfoFormat("Start download handler for path: {0}", path);

            // Records the downloaded file in the local library.
            AVUserAppClientUtility.AddRPCToAVCLSDB(path);
        }

        /// <summary>
        /// Handler for IPluginModule
        /// </summary>
        public string Publisher => "ArchVision";

        /// <summary>
        /// Event listener for application exit events
        /// </summary>
        public void OnApplicationExit(object sender, EventArgs e)
        {
            // Cancels every tracked source at shutdown so no outstanding operation outlives the
            // application.
            foreach (CancellationTokenSource cancellationTokenSource in _cancellationTokens)
            {
                cancellationTokenSource.Cancel();
            }
        }

        private static readonly ILog Log = LogManager.GetLogger("ArchVision");
        private List<CancellationTokenSource> _cancellationTokens = new List<CancellationTokenSource>();
    }
}
