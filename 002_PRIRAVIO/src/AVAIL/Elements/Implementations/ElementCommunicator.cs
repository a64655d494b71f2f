/*
 * Connects a file-backed store with in-process subscribers. Outgoing element sets are written
 * through the store. Files the store reports are queued: those already on disk when Start runs,
 * plus change notifications while it is watching. A background loop takes one file at a time,
 * loads it and invokes every subscriber in repeated rounds until each has finished without
 * throwing, or until cancellation is requested, and then deletes the file. Stop cancels the loop
 * and clears the subscribers, the error handler and any pending files, so all of them must be set
 * up again after a restart.
 */
using AVAIL.Elements.Infrastructure;
using AVAIL.Elements.Interfaces;
using AVAIL.Elements.Models;
using AVAIL.Elements.SDK;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
namespace AVAIL.Elements.Implementations {
    public class ElementCommunicator : IElementCommunicator, IDisposable {
        private readonly IFileStorage _fileSystem;
        /// <summary>
        /// Used as a set, so the byte value is ignored. A delegate with the same target and method
        /// as one already registered compares equal, so TryAdd skips it silently.
        /// </summary>
        private readonly ConcurrentDictionary<Func<ElementsRecievedArgs, CancellationToken, Task>, byte> _callbacks;
        /// <summary>
        /// This is the project's own queue type, not the System.Collections.Concurrent one; the
        /// worker awaits its DequeueAsync.
        /// </summary>
        private readonly Infrastructure.ConcurrentQueue<string> _fileQueue;
        private CancellationTokenSource _cancellationTokenSource;
        private Action<string> _errorCallback;

        /// <summary>
        /// Serialises the Start and Stop state changes that share the token source, worker task and
        /// running flag.
        /// </summary>
        private readonly object _lock = new object();
        private bool _isRunning;
        private bool _disposed;
        private Task _workerThread;
        public int CallbacksCount => _callbacks.Count;

        public ElementCommunicator(IFileStorage fileSystem) {
            _fileSystem = fileSystem ?? throw new ArgumentNullException(nameof(fileSystem));
            _fileSystem.FileChanged += OnFileChanged;
            _fileSystem.OnError += OnError;
            _callbacks = new ConcurrentDictionary<Func<ElementsRecievedArgs, CancellationToken, Task>, byte>();
            _fileQueue = new Infrastructure.ConcurrentQueue<string>();
            _isRunning = false;
            _disposed = false;
        }

        public Task Send(PluginProject pluginProject, Project project, IEnumerable<Element> elements, IEnumerable<ElementInstance> instances) {
            if (pluginProject == null)
                throw new ArgumentNullException(nameof(pluginProject));
            if (project == null)
                throw new ArgumentNullException(nameof(project));
            if (elements == null)
                throw new ArgumentNullException(nameof(elements));
            if (instances == null)
                throw new ArgumentNullException(nameof(instances));

            _fileSystem.Save(pluginProject, project, elements, instances);
            return Task.CompletedTask;
        }

        public void Start() {
            if (_isRunning) return;

            lock (_lock) {
                _cancellationTokenSource = new CancellationTokenSource();

                // Files already present are queued before watching begins, so they are not missed
                // by a loop that only reacts to change events.
                var fileInQueue = _fileSystem.LoadFilesFromDisk();
                foreach (var file in fileInQueue)
                    _fileQueue.Enqueue(file);

                // The token is also passed to Task.Run, so the worker is not scheduled if
                // cancellation has already been requested.
                _workerThread = Task.Run(async () => { await Processor(_cancellationTokenSource.Token); },
                                          _cancellationTokenSource.Token);

                // Watching starts only after the worker exists; each change event then reaches the
                // queue through OnFileChanged.
                _fileSystem.StartWatching();
                _isRunning = true;
            }
        }

        public void Stop() {
            lock (_lock) {
                if (!_isRunning) return;
                _fileSystem.StopWatching();
                _cancellationTokenSource?.Cancel();
                _cancellationTokenSource?.Dispose();
                _errorCallback = null;
                _callbacks.Clear();
                _fileQueue.Clear();
                _isRunning = false;
            }
        }

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The finalizer calls this with false, which only sets the flag, since the store and token
        /// source are managed objects.
        /// </summary>
        protected virtual void Dispose(bool disposing) {
            if(_disposed) return;
            if(disposing) {
                Stop();

                _fileSystem.FileChanged -= OnFileChanged;
                _fileSystem.OnError -= OnError;
                _fileSystem.Dispose();
            }
            _disposed = true;
        }

        ~ElementCommunicator() {
            Dispose(false);
        }

        public void Subscribe(Func<ElementsRecievedArgs, CancellationToken, Task> callback) {
            if (callback == null)
                throw new ArgumentNullException(nameof(callback));

            _callbacks.TryAdd(callback, 0);
        }

        public void Unsubscribe(Func<ElementsRecievedArgs, CancellationToken, Task> callback) {
            if (callback == null)
                throw new ArgumentNullException(nameof(callback));

            _callbacks.TryRemove(callback, out _);
        }

        /// <summary>
        /// This replaces any earlier handler, and null clears it. It is a different overload from
        /// the private OnError(object, string) that the constructor attaches to the store's event.
        /// </summary>
        public void OnError(Action<string> callback) {
            _errorCallback = callback;
        }

        public async Task Process(string file, CancellationToken cancellationToken = default) {
            try {
                _fileSystem.Load(file, out var pluginProject, out var project, out var elements, out var instances);
                var elementsRecieved = new ElementsRecievedArgs(pluginProject, project, elements, instances);


                // The snapshot is taken once per file, so a callback subscribed while delivery is
                // under way does not receive this file.
                var callbackAttempt = new Dictionary<Func<ElementsRecievedArgs, CancellationToken, Task>, (int attempt, bool ack)>();
                foreach (var callback in _callbacks.Keys)
                    callbackAttempt.Add(callback, (0, false));

                var attemptCount = 1;
                do {
                    // Rounds iterate over a copy so that writing to callbackAttempt does not
                    // disturb the enumeration. Every snapshotted subscriber that has not yet
                    // acknowledged is invoked in each round.
                    var roundSnapshot = new Dictionary<Func<ElementsRecievedArgs, CancellationToken, Task>, (int, bool)>(callbackAttempt);
                    foreach (var entry in roundSnapshot) {
                        // Item2 is the acknowledgement flag, so callbacks that already succeeded
                        // are skipped. For example, if A throws and B succeeds in round 1, round 2
                        // invokes only A, and the loop ends once A succeeds.
                        if (entry.Value.Item2) continue;
                        try {
                            var callback = entry.Key;
                            callbackAttempt[callback] = (attemptCount, false);
                            await callback(elementsRecieved, cancellationToken);
                            callbackAttempt[callback] = (attemptCount, true);
                        } catch (Exception) {
                            // If the token is cancelled, Delay throws out of this catch block into
                            // the outer catch, so File.Delete is skipped.
                            await Task.Delay(200, cancellationToken);
                        }
                    }
                    attemptCount++;
                    // Checked only after a full round. Breaking here still reaches File.Delete,
                    // even if some callbacks never acknowledged.
                    if (cancellationToken.IsCancellationRequested) break;

                } while (callbackAttempt.Any(e => !e.Value.Item2));

                // Any load, callback or delete exception that reaches the outer catch is
                // swallowed, so Processor continues with the next file.
                File.Delete(file);
            } catch (Exception) {
            }
        }

        /// <summary>
        /// Cancellation exceptions from the dequeue or from Process are swallowed, and the while
        /// condition then ends the loop.
        /// </summary>
        private async Task Processor(CancellationToken cancellationToken = default) {
            while (!cancellationToken.IsCancellationRequested) {
                try {
                    var file = await _fileQueue.DequeueAsync(cancellationToken);
                    await Process(file, cancellationToken);
                } catch (TaskCanceledException) {
                } catch (OperationCanceledException) {
                }
            }
        }

        private void OnFileChanged(object sender, string e) {
            _fileQueue.Enqueue(e);
        }

        /// <summary>
        /// Forwards store errors to whatever handler was last passed to the public OnError, if
        /// there is one.
        /// </summary>
        private void OnError(object sender, string e) {
            _errorCallback?.Invoke(e);
        }
    }
}
