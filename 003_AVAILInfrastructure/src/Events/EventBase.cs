using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace AVAIL.Infrastructure.Events
{
    /// <summary>
    /// Holds the subscriptions of one event and publishes to them on the thread each one asked for.
    /// </summary>
    public abstract class EventBase
    {
        private readonly List<IEventSubscription> _subscriptions = new List<IEventSubscription>();

        protected SubscriptionToken InternalSubscribe(IEventSubscription eventSubscription)
        {
            eventSubscription.SubscriptionToken = new SubscriptionToken(Unsubscribe);
            lock (_subscriptions)
            {
                _subscriptions.Add(eventSubscription);
            }
            return eventSubscription.SubscriptionToken;
        }

        /// <summary>
        /// Runs the current subscriptions with the given arguments. Subscriptions added while
        /// publishing are reached by the next publish.
        /// </summary>
        protected void InternalPublish(params object[] arguments)
        {
            List<Action<object[]>> strategies;
            lock (_subscriptions)
            {
                strategies = _subscriptions.Select(s => s.GetExecutionStrategy()).ToList();
            }

            foreach (var strategy in strategies)
            {
                strategy(arguments);
            }
        }

        public void Unsubscribe(SubscriptionToken token)
        {
            lock (_subscriptions)
            {
                _subscriptions.RemoveAll(s => s.SubscriptionToken.Equals(token));
            }
        }

        public bool Contains(SubscriptionToken token)
        {
            lock (_subscriptions)
            {
                return _subscriptions.Any(s => s.SubscriptionToken.Equals(token));
            }
        }

        protected SubscriptionToken FindToken(Delegate subscriber)
        {
            lock (_subscriptions)
            {
                return _subscriptions.OfType<EventSubscription>()
                    .FirstOrDefault(s => Equals(s.Action, subscriber))?.SubscriptionToken;
            }
        }

        /// <summary>
        /// A subscription holding its handler and the thread it runs on. UIThread posts to the
        /// synchronization context of the subscribing thread, or runs on the publisher's thread
        /// where that thread had none.
        /// </summary>
        protected class EventSubscription : IEventSubscription
        {
            private readonly SynchronizationContext _context;
            private readonly Action<object[]> _invoke;

            public EventSubscription(Delegate action, Action<object[]> invoke, ThreadOption threadOption)
            {
                Action = action;
                _invoke = invoke;
                ThreadOption = threadOption;
                _context = SynchronizationContext.Current;
            }

            public Delegate Action { get; }

            public ThreadOption ThreadOption { get; }

            public SubscriptionToken SubscriptionToken { get; set; }

            public Action<object[]> GetExecutionStrategy()
            {
                return arguments =>
                {
                    switch (ThreadOption)
                    {
                        case ThreadOption.BackgroundThread:
                            Task.Run(() => _invoke(arguments));
                            break;
                        case ThreadOption.UIThread when _context != null && _context != SynchronizationContext.Current:
                            _context.Post(_ => _invoke(arguments), null);
                            break;
                        default:
                            _invoke(arguments);
                            break;
                    }
                };
            }
        }
    }
}
