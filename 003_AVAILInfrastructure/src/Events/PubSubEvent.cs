using System;

namespace AVAIL.Infrastructure.Events
{
    /// <summary>
    /// An event without a payload.
    /// </summary>
    public class PubSubEvent : EventBase
    {
        public SubscriptionToken Subscribe(Action action, ThreadOption threadOption = ThreadOption.PublisherThread)
        {
            return InternalSubscribe(new EventSubscription(action, _ => action(), threadOption));
        }

        /// <summary>
        /// Subscribes only when the action is not subscribed yet. Returns false when it already was.
        /// </summary>
        public bool TrySubscribe(Action action, ThreadOption threadOption = ThreadOption.PublisherThread)
        {
            if (Contains(action))
            {
                return false;
            }
            Subscribe(action, threadOption);
            return true;
        }

        public void Unsubscribe(Action action)
        {
            Unsubscribe(FindToken(action));
        }

        public bool Contains(Action action)
        {
            return FindToken(action) != null;
        }

        public void Publish()
        {
            InternalPublish();
        }
    }

    /// <summary>
    /// An event carrying a payload of type TPayload.
    /// </summary>
    public class PubSubEvent<TPayload> : EventBase
    {
        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption = ThreadOption.PublisherThread)
        {
            return InternalSubscribe(new EventSubscription(action, arguments => action((TPayload)arguments[0]), threadOption));
        }

        /// <summary>
        /// Subscribes only when the action is not subscribed yet. Returns false when it already was.
        /// </summary>
        public bool TrySubscribe(Action<TPayload> action, ThreadOption threadOption = ThreadOption.PublisherThread)
        {
            if (Contains(action))
            {
                return false;
            }
            Subscribe(action, threadOption);
            return true;
        }

        public void Unsubscribe(Action<TPayload> action)
        {
            Unsubscribe(FindToken(action));
        }

        public bool Contains(Action<TPayload> action)
        {
            return FindToken(action) != null;
        }

        public void Publish(TPayload payload)
        {
            InternalPublish(payload);
        }
    }
}
