/*
 * Pairs a subscription's token with an action over an object array that carries out the
 * subscription.
 */
using System;

namespace AVAIL.Infrastructure.Events
{
    public interface IEventSubscription
    {
        SubscriptionToken SubscriptionToken { get; set; }

        Action<object[]> GetExecutionStrategy();
    }
}
