using AVAIL.Infrastructure.Events;
using AVAIL.Infrastructure.Interfaces;

namespace AVAIL.UI.Core.Events
{
    /// <summary>
    /// Events shared by the UI parts, published and subscribed through
    /// AVAIL.Infrastructure.Events.EventAggregator.GetEvent.
    /// </summary>
    public static class AvailEvents
    {
        /// <summary>
        /// Something changed the model from the UI side; listeners refresh what they show.
        /// </summary>
        public class UIUpdated : PubSubEvent
        {
        }

        /// <summary>
        /// An error to show to the user.
        /// </summary>
        public class ErrorEvent : PubSubEvent<ErrorEventArgs>
        {
        }

        public class ErrorEventArgs
        {
            public bool IsFatal { get; set; }
            public ICallStatus CallStatus { get; set; }
            public IAuthorizationResult AuthResult { get; set; }
        }

        /// <summary>
        /// A new logger level (a log4net level name such as "DEBUG" or "INFO") chosen by the user.
        /// </summary>
        public class ChangeLoggerLevelEvent : PubSubEvent<ChangeLoggerLevelEventArgs>
        {
        }

        public class ChangeLoggerLevelEventArgs
        {
            public string LoggerLevel { get; set; }
        }

        /// <summary>
        /// Experimental features switched on or off.
        /// </summary>
        public class EnableExperimentalEvent : PubSubEvent<EnableExperimentalEventArgs>
        {
        }

        public class EnableExperimentalEventArgs
        {
            public bool IsEnabled { get; set; }
        }

        /// <summary>
        /// The result of an internet connection check.
        /// </summary>
        public class ConnectionStatusEvent : PubSubEvent<ConnectionStatusEventArgs>
        {
        }

        public class ConnectionStatusEventArgs
        {
            public bool IsConnected { get; set; }
        }

        /// <summary>
        /// Asks for the stored login to be used again.
        /// </summary>
        public class InitiatePersistentLoginEvent : PubSubEvent
        {
        }

        /// <summary>
        /// Published before and after the logged-in user changes.
        /// </summary>
        public class PreLoginChangeEvent : PubSubEvent
        {
        }

        public class PostLoginChangeEvent : PubSubEvent
        {
        }
    }
}
