using AVAIL.Infrastructure.Events;
using System;

namespace Hydrogen.Net.Core.Events
{
    /// <summary>
    /// Carries no data; the sign-in state changed and listeners read the current credentials.
    /// </summary>
    public class AuthenticationStatusChangeEventArgs : EventArgs
    {
    }

    public class AuthenticationStatusChangeEvent : PubSubEvent<AuthenticationStatusChangeEventArgs> { }

    /// <summary>
    /// The user cancelled the sign-in.
    /// </summary>
    public class AuthenticationStatusCancelEvent : PubSubEvent { }
}
