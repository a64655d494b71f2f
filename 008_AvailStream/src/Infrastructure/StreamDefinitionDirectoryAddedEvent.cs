using System;
using AVAIL.Infrastructure.Events;

namespace Avail.Stream.Infrastructure
{
    /// <summary>
    /// A folder to watch that was added outside a stream definition's registration.
    /// </summary>
    public class StreamDefinitionDirectoryAddedEventArgs : EventArgs
    {
        public string Path { get; private set; }

        public bool IncludeSubPaths { get; private set; }

        public StreamDefinitionDirectoryAddedEventArgs(string path, bool includeSubPaths)
        {
            Path = path;
            IncludeSubPaths = includeSubPaths;
        }
    }

    public class StreamDefinitionDirectoryAddedEvent : PubSubEvent<StreamDefinitionDirectoryAddedEventArgs> { }
}
