/*
 * Lets callers register services through a callback on an IServiceCollection, and returns the
 * registry for chaining. The member is hidden from IntelliSense.
 */
using Microsoft.Extensions.DependencyInjection;
using System;
using System.ComponentModel;

namespace AVAIL.Infrastructure
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public interface IServiceCollectionAware
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        IContainerRegistry RegisterServices(Action<IServiceCollection> registerServices);
    }
}
