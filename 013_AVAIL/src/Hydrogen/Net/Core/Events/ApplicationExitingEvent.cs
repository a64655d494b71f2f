/*
 * Declares a pub-sub event whose payload, ApplicationExitingEventArgs, carries no data beyond the
 * EventArgs base.
 */
using AVAIL.Infrastructure.Events;
using System;

namespace Hydrogen.Net.Core.Events
{
    public class ApplicationExitingEventArgs : EventArgs
    {
        public ApplicationExitingEventArgs()
        {

        }
    }

    public class ApplicationExitingEvent : PubSubEvent<ApplicationExitingEventArgs> { }
}
