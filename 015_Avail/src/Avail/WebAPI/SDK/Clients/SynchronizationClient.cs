using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using AVAIL.Infrastructure.Interfaces;
using Avail.WebAPI.SDK.Clients.Internal;
using Hydrogen.Net.Core.Models;
using Microsoft.AspNet.SignalR.Client;

namespace Avail.WebAPI.SDK.Clients
{
    /// <summary>
    /// Posts sync sequences and listens on a SignalR hub for their "Finished" notices. The hub
    /// connection stays open only while at least one saved sequence is still pending.
    /// </summary>
    public class SynchronizationClient : AvailClient
    {
        public delegate void JobFinished(ISynchronizationSequence syncSeqeunce);
        public event JobFinished OnJobFinished;

        internal object        mHubLock = new object();
        internal HubConnection _hubConnection;
        internal IHubProxy     _hubProxy;
        private  bool          _shuttingDown;
        /// <summary>
        /// Sequences that are saved and not yet finished. When this list becomes empty, the hub
        /// connection is shut down.
        /// </summary>
        private readonly List<ISynchronizationSequence> _sequences = new List<ISynchronizationSequence>();

        public SynchronizationClient(RequestContext context) : base(new System.Net.Http.HttpClient(), context)
        {
        }

        /// <summary>
        /// Saves a Sync Sequence from AVAIL. KickOff and track the Job status with Synchronization.Save()
        /// </summary>
        /// <param name="syncSequence">Sync Sequence you want to save</param>
        /// <returns></returns>
        public async Task SaveAsync(ISynchronizationSequence syncSequence,
                                    CancellationToken ct = default(CancellationToken))
        {
            // The sequence is recorded before the connection is made and the POST is sent, so a
            // "Finished" notice that arrives quickly can still be matched against it. Both happen
            // under the hub lock, so a notice that empties the list cannot shut the connection
            // down between them.
            lock (mHubLock)
            {
                _sequences.Add(syncSequence);

                // This call blocks until the hub connection starts, so the listener is in place
                // before the job is kicked off.
                try
                {
                    SetupHubConnection();
                }
                catch
                {
                    // A hub that did not start is not kept, nor is the sequence, so the next save
                    // starts a new connection.
                    _sequences.Remove(syncSequence);
                    ShutdownHubConnection();
                    throw;
                }
            }
            var request = new V1HttpRequest
            {
                Uri     = SynchronizationPaths.SaveSynchronizationSequencePath(),
                Payload = syncSequence
            };
            await PostAsync(request, ct);
        }

        /// <summary>
        /// Setup connection to the SignalR Hub in AVAIL WEB Application
        /// </summary>
        internal void SetupHubConnection()
        {
            // This flag is cleared before the connection is reused or made, so that a Closed event
            // arriving later triggers a restart again. SaveAsync already holds the hub lock here.
            _shuttingDown = false;
            
            lock (mHubLock)
            {
                // Only one connection exists per client. Later saves reuse it.
                if (_hubConnection != null)
                {
                    return;
                }

                _hubConnection = new HubConnection(Configuration.AVAIL_WEB_SIGNALR);
                // The hub is given the signed-in user's current token, as the other requests are.
                _hubConnection.Headers.Add("Authorization", "Bearer " + _requestContext.AccessToken);
                _hubConnection.TraceLevel = TraceLevels.All;
                _hubConnection.Error              += MHubConnection_Error;
                _hubConnection.Received           += MHubConnection_Received;
                _hubConnection.Reconnected        += MHubConnection_Reconnected;
                _hubConnection.Reconnecting       += MHubConnection_Reconnecting;
                _hubConnection.StateChanged       += MHubConnection_StateChanged;
                _hubConnection.ConnectionSlow     += MHubConnection_ConnectionSlow;
                _hubConnection.Closed             += MHubConnection_Closed;
                _hubProxy = _hubConnection.CreateHubProxy("SynchronizationHub");
                // The handler must be registered before Start, or notices sent right after
                // connecting could be missed.
                _hubProxy.On<SynchronizationSequence>("Finished",OnFinished);
                // This blocking wait runs while holding mHubLock, so other callers wait here until
                // the connection has started.
                _hubConnection.Start().Wait();
            }
        }

        /// <summary>
        /// Close the connection to the SignalR hub in AVAIL WEB Application
        /// </summary>
        internal void ShutdownHubConnection()
        {
            lock (mHubLock)
            {
                // This flag is set before Stop, so the Closed handler sees it and does not restart
                // the connection.
                _shuttingDown = true;
                _hubConnection.Stop();
                _hubConnection.Dispose();
                _hubConnection = null;
                _hubProxy = null;
            }
        }

        /// <summary>
        /// When a connection closes without a requested shutdown, it is restarted and the call is
        /// not awaited. A restart that fails shuts the connection, so the next save makes a new one.
        /// </summary>
        private void MHubConnection_Closed() { if (_shuttingDown == false) _hubConnection.Start().ContinueWith(t => ShutdownHubConnection(), TaskContinuationOptions.OnlyOnFaulted); }
        private void MHubConnection_ConnectionSlow()          { }
        private void MHubConnection_StateChanged(StateChange obj) { }
        private void MHubConnection_Reconnecting() { }
        private void MHubConnection_Reconnected() {  }
        private void MHubConnection_Received(string obj) {  }
        private void MHubConnection_Error(Exception obj) {   }

        internal void RemoveSequence(SynchronizationSequence syncSequence)
        {
            // A sequence is matched by both SequenceId and AvailUserId. Every matching entry is
            // removed, including duplicates. The hub lock keeps SaveAsync from changing the list
            // meanwhile.
            lock (mHubLock)
            {
                _sequences.RemoveAll(seq => seq.SequenceId == syncSequence.SequenceId &&
                                            seq.AvailUserId == syncSequence.AvailUserId);
                // If nothing is left pending, the connection is closed.
                if (_sequences.Count == 0)
                {
                    ShutdownHubConnection();
                }
            }
        }

        /// <summary>
        /// The sequence is removed, and the connection possibly shut down, before subscribers are
        /// notified.
        /// </summary>
        internal void OnFinished(SynchronizationSequence syncSequence)
        {
            RemoveSequence(syncSequence);
            OnJobFinished?.Invoke(syncSequence);
        }
    }
}
