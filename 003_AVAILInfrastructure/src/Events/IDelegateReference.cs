/*
 * Exposes the delegate it refers to through its Target property.
 */
using System;

namespace AVAIL.Infrastructure.Events
{
    public interface IDelegateReference
    {
        Delegate Target { get; }
    }
}
