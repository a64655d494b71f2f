/*
 * Resolves objects by type, optionally by name and with (type, value) pairs supplied as
 * parameters, and creates scoped providers or exposes the current one.
 */
using System;

namespace AVAIL.Infrastructure
{
    public interface IContainerProvider
    {
        object Resolve(Type type);

        object Resolve(Type type, params (Type, object)[] parameters);

        object Resolve(Type type, string name);

        object Resolve(Type type, string name, params (Type, object)[] parameters);

        IScopedProvider CreateScope();

        IScopedProvider CurrentScope { get; }
    }
}
