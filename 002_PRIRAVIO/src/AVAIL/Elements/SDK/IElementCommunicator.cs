/*
 * Defines how the same project data is sent and received. Send pushes it asynchronously, and
 * registered callbacks handle incoming data.
 */
using AVAIL.Elements.Models;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace AVAIL.Elements.SDK
{
    public interface IElementCommunicator : IDisposable
    {
        Task Send(PluginProject pluginProject,
                         Project project,
                         IEnumerable<Element> elements,
                         IEnumerable<ElementInstance> instances);

        void Start();

        void Stop();

        /// <summary>
        /// Callbacks run asynchronously and get a CancellationToken. Passing the same delegate to
        /// Unsubscribe removes it.
        /// </summary>
        void Subscribe(Func<ElementsRecievedArgs, CancellationToken, Task> callback);

        void Unsubscribe(Func<ElementsRecievedArgs, CancellationToken, Task> callback);

        /// <summary>
        /// Errors come in through a callback here instead of an event.
        /// </summary>
        void OnError(Action<string> errorCallback);
    }
}
