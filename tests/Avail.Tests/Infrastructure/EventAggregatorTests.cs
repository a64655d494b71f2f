using System.Collections.Generic;
using System.Threading;
using AVAIL.Infrastructure.Events;
using Xunit;

namespace Avail.Tests.Infrastructure
{
    public class EventAggregatorTests
    {
        public class NameEvent : PubSubEvent<string> { }

        public class SignalEvent : PubSubEvent { }

        [Fact]
        public void PublishedEventReachesSubscribersUntilUnsubscribed()
        {
            var received = new List<string>();
            void Handler(string name) => received.Add(name);

            Assert.Same(EventAggregator.GetEvent<NameEvent>(), EventAggregator.GetEvent<NameEvent>());
            EventAggregator.GetEvent<NameEvent>().Subscribe(Handler);
            Assert.False(EventAggregator.GetEvent<NameEvent>().TrySubscribe(Handler));
            EventAggregator.GetEvent<NameEvent>().Publish("first");
            EventAggregator.GetEvent<NameEvent>().Unsubscribe(Handler);
            EventAggregator.GetEvent<NameEvent>().Publish("second");

            Assert.Equal(new[] { "first" }, received);
        }

        [Fact]
        public void ThreadOptionChoosesWhereTheHandlerRuns()
        {
            var signal = new SignalEvent();
            var context = new RecordingContext();
            var publisherThread = Thread.CurrentThread.ManagedThreadId;
            int background = 0, publisher = 0, ui = 0;
            var backgroundDone = new ManualResetEventSlim();

            signal.Subscribe(() => { background = Thread.CurrentThread.ManagedThreadId; backgroundDone.Set(); }, ThreadOption.BackgroundThread);
            signal.Subscribe(() => publisher = Thread.CurrentThread.ManagedThreadId);
            SynchronizationContext.SetSynchronizationContext(context);
            try
            {
                signal.Subscribe(() => ui++, ThreadOption.UIThread);
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(null);
            }

            signal.Publish();

            Assert.True(backgroundDone.Wait(5000));
            Assert.NotEqual(publisherThread, background);
            Assert.Equal(publisherThread, publisher);
            Assert.Equal(0, ui);
            Assert.Single(context.Posted);
            context.Posted[0]();
            Assert.Equal(1, ui);
        }

        private class RecordingContext : SynchronizationContext
        {
            public List<System.Action> Posted { get; } = new List<System.Action>();

            public override void Post(SendOrPostCallback d, object state)
            {
                Posted.Add(() => d(state));
            }
        }
    }
}
