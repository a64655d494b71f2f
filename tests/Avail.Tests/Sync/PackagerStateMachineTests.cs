using System.Collections.Generic;
using System.Linq;
using Avail.Sync.DataStore.RefTable;
using Avail.Sync.Packaging;
using Xunit;

namespace Avail.Tests.Sync
{
    public class PackagerStateMachineTests
    {
        [Fact]
        public void MovesThroughTheCyclesItsHandlersAskFor()
        {
            IStateMachine machine = new StateMachinePackager();
            var reached = new List<string>();
            var refused = new List<string>();
            machine.TransitionComplete += (sender, state) => reached.Add(state);
            machine.TransitionFailed += (sender, reason) => refused.Add(reason);

            // Each step is the state that PackageController (a handler, a timer or a BITS event)
            // asks for next.
            var steps = new[]
            {
                StateMachine.INIT,          // StartService
                StateMachine.STARTUP,       // HandleInit
                StateMachine.ENUMJOBS,      // startup timer
                StateMachine.ACTIVE,        // HandleEnumJobs: no open job
                StateMachine.REGISTRATION,  // active timer
                StateMachine.RECEIVEBEGIN,  // HandlRegistration: users are registered
                StateMachine.TRANSMITBEGIN, // HandleReceiveBegin: nothing to download
                StateMachine.TRANSMITTING,  // HandleTransmitBegin: a file was built
                StateMachine.TRANSMITEND,   // job transferred
                StateMachine.STARTUP,       // HandleTransmitEnd
                StateMachine.ENUMJOBS,
                StateMachine.RECEIVING,     // HandleEnumJobs: a download still running
                StateMachine.RECEIVEEND,    // job transferred
                StateMachine.STARTUP,       // HandleReceiveEnd
                StateMachine.ENUMJOBS,
                StateMachine.ACTIVE,
                StateMachine.REGISTRATION,
                StateMachine.RECEIVEBEGIN,
                StateMachine.TRANSMITBEGIN,
                StateMachine.STARTUP,       // HandleTransmitBegin: nothing to send
                StateMachine.ENUMJOBS,
                StateMachine.TRANSMITTING,  // HandleEnumJobs: an upload still running
                StateMachine.ERROR,         // job error
                StateMachine.STARTUP,       // HandleError
                StateMachine.SHUTDOWN       // Shutdown
            };
            foreach (var step in steps)
            {
                machine.Transition(step.ToString());
            }

            Assert.Empty(refused);
            Assert.Equal(steps.Select(step => step.ToString()), reached);
        }

        [Fact]
        public void PackagerShutsDownBeforeItWasStarted()
        {
            // Shutdown stops the timers and disposes; no timer has been made yet.
            ((IPackager)new PackageController()).Shutdown();
        }
    }
}
