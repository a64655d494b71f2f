/*
 * Disposable watcher contract with separate Init, Start and Stop steps.
 */
using System;
using System.IO;

namespace Avail.Stream
{
    public interface IFileSystemWatcher : IDisposable
    {
        void Init();

        void Start();

        void Stop();
    }
}
