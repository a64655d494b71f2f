/*
 * A disposable container scope that tracks whether it is attached.
 */
using System;

namespace AVAIL.Infrastructure
{
    public interface IScopedProvider : IContainerProvider, IDisposable
    {
        bool IsAttached { get; set; }
    }
}
