/*
 * Looks up the registered type for a key or for a service type. Its members are hidden from editor
 * IntelliSense.
 */
using System;
using System.ComponentModel;

namespace AVAIL.Infrastructure
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public interface IContainerInfo
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        Type GetRegistrationType(string key);

        [EditorBrowsable(EditorBrowsableState.Never)]
        Type GetRegistrationType(Type serviceType);
    }

}
