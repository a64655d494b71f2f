/*
 * State machine for the packager's lifecycle: a fixed set of named states with allowed-transition
 * lists, a current state, and events reporting each transition's outcome. Callers subscribe to
 * TransitionComplete and TransitionFailed, call Init to enter Init, then request moves by name or
 * by state object. A move is taken only if CanBeChangedTo on the current state accepts it;
 * otherwise the current state is kept and TransitionFailed gets a message naming both ends.
 */
using System.Collections.Generic;
using System.Linq;

namespace Avail.Sync.Packaging
{
    internal class StateMachinePackager : IStateMachine
    {
        #region State names [static]

        public const string STATE_INIT = "Init";

        public const string STATE_STARTUP = "Startup";

        public const string STATE_ENUM_JOBS = "EnumJobs";

        public const string STATE_ACTIVE = "Active";

        public const string STATE_REGISTER = "Registration";

        public const string STATE_RECEIVE_BEGIN = "ReceiveBegin";

        public const string STATE_RECEIVING = "Receiving";

        public const string STATE_RECEIVE_END = "ReceiveEnd";

        public const string STATE_TRANSMIT_BEGIN = "TransmitBegin";

        public const string STATE_TRANSMITTING = "Transmitting";

        public const string STATE_TRANSMIT_END = "TransmitEnd";

        public const string STATE_ERROR = "Error";

        public const string STATE_SHUTDOWN = "Shutdown";
        #endregion State names [static]

        /// <summary>
        /// Every state the machine knows; Transition(string) searches this list, so a name not in
        /// it resolves to null.
        /// </summary>
        private List<IState> mAllStates;

        private IState mStartState;

        private IState mCurrentState;

        /// <summary>
        /// State held just before the latest transition attempt, set whether or not that attempt
        /// succeeded; null after the first transition.
        /// </summary>
        private IState mTransitionSourceState;

        private event TransitionCompleteHandler mTransitionCompleteEvent;

        private event TransitionFailedHandler mTransitionFailedEvent;

        #region ctor

        internal StateMachinePackager()
        {
            mAllStates = new List<IState>();

            // Variable numbers do not follow list order: ps7 is ReceiveEnd, ps8 is Receiving, ps10
            // is TransmitEnd and ps11 is Transmitting.
            IState ps1 = new State(STATE_INIT, true);
            mAllStates.Add(ps1);
            IState ps2 = new State(STATE_STARTUP);
            mAllStates.Add(ps2);
            IState ps3 = new State(STATE_ENUM_JOBS);
            mAllStates.Add(ps3);
            IState ps4 = new State(STATE_ACTIVE);
            mAllStates.Add(ps4);
            IState ps5 = new State(STATE_REGISTER);
            mAllStates.Add(ps5);
            IState ps6 = new State(STATE_RECEIVE_BEGIN);
            mAllStates.Add(ps6);
            IState ps7 = new State(STATE_RECEIVE_END);
            mAllStates.Add(ps7);
            IState ps8 = new State(STATE_RECEIVING);
            mAllStates.Add(ps8);
            IState ps9 = new State(STATE_TRANSMIT_BEGIN);
            mAllStates.Add(ps9);
            IState ps10 = new State(STATE_TRANSMIT_END);
            mAllStates.Add(ps10);
            IState ps11 = new State(STATE_TRANSMITTING);
            mAllStates.Add(ps11);

            IState pse = new State(STATE_ERROR);
            mAllStates.Add(pse);
            IState pss = new State(STATE_SHUTDOWN);
            mAllStates.Add(pss);

            // Set allowable state transitions
            ps1.AllowedTransitions = new List<IState>() {ps2, pse, pss};
            // Each list names the only states reachable from that state. Error can resume into
            // Receiving or Transmitting, or restart at Init or Startup.
            ps2.AllowedTransitions = new List<IState>() {ps3, pss};
            // EnumJobs can jump straight into Receiving, ReceiveEnd, Transmitting or TransmitEnd,
            // or go back to Startup.
            ps3.AllowedTransitions = new List<IState>() {ps2, ps4, ps8, ps7, ps11, ps10, pse, pss};
            // Startup and Active have no move to Error; Active leads only to Registration or
            // Shutdown.
            ps4.AllowedTransitions = new List<IState>() {ps5, pss};
            ps5.AllowedTransitions = new List<IState>() {ps2, ps6, pse, pss};
            ps6.AllowedTransitions = new List<IState>() {ps8, ps9, ps2, pss, pse};
            ps8.AllowedTransitions = new List<IState>() {ps7   , pse, pss};
            ps7.AllowedTransitions = new List<IState>() {pse   , ps1, ps2, pss };
            ps9.AllowedTransitions = new List<IState>() {ps11     , ps1, ps2, pss, pse};
            // Transmitting has no direct move to Shutdown; it must pass through TransmitEnd or
            // Error.
            ps11.AllowedTransitions = new List<IState>() {ps10, pse };
            ps10.AllowedTransitions = new List<IState>() {pse   , ps1, ps2, pss };
            pse.AllowedTransitions = new List<IState>() {ps8 , ps11 , ps1, ps2, pss };

            // Init is not entered until IStateMachine.Init is called, so Current is null before
            // then.
            mStartState = ps1;
        }
        #endregion ctor

        #region IStateMachine members

        event TransitionCompleteHandler IStateMachine.TransitionComplete
        {
            add { mTransitionCompleteEvent += value; }
            remove { mTransitionCompleteEvent -= value; }
        }

        event TransitionFailedHandler IStateMachine.TransitionFailed
        {
            add { mTransitionFailedEvent += value; }
            remove { mTransitionFailedEvent -= value; }
        }

        private void OnTransitionSuccess(string newState)
        {
            if (null != mTransitionCompleteEvent)
            {
                mTransitionCompleteEvent(this, newState);
            }
        }

        private void OnTransitionFailed(string reason)
        {
            if (null != mTransitionFailedEvent)
            {
                mTransitionFailedEvent(this, reason);
            }
        }

        IState IStateMachine.TransitionSourceState
        {
            get { return mTransitionSourceState; }
        }

        /// <summary>
        /// While there is no current state any non-null target is accepted, so this first call
        /// enters Init; a named Transition before Init would instead enter whichever state it
        /// names.
        /// </summary>
        void IStateMachine.Init()
        {
            // Transition to the start state.
            ((IStateMachine)this).Transition(mStartState);
        }

        /// <summary>
        /// Name matching is exact and case-sensitive; an unknown name yields null, which with no
        /// current state fails.
        /// </summary>
        void IStateMachine.Transition(string newState)
        {
            // Find out next state matching to 'newState' name and have it transitioned.
            IState ns = mAllStates.Find(state => 0 == string.Compare(newState, state.Name));
            ((IStateMachine)this).Transition(ns);
        }

        /// <summary>
        /// Explicit interface members like this are reached only through an IStateMachine
        /// reference, hence the casts in Init and the name overload.
        /// </summary>
        void IStateMachine.Transition(IState newState)
        {
            bool stateChanged = false;

            // Save transition source, which could be previously failed.
            mTransitionSourceState = mCurrentState;

            if (null == mCurrentState)
            {
                stateChanged = null != newState;
            }
            else 
            {
                stateChanged = mCurrentState.CanBeChangedTo(newState);
            }

            if (stateChanged)
            {
                // Save current state.
                mCurrentState = newState;
                // Raised after the update, so handlers reading Current already see the new state.
                OnTransitionSuccess(newState.Name);
            }
            else
            {
                // On refusal the current state stays; a null on either side is shown as [none],
                // e.g. a first Transition to an unknown name reports from '[none]' to '[none]'.
                string currentStateName = "[none]";
                if (null != mCurrentState)
                {
                    currentStateName = mCurrentState.Name;
                }
                string newStateName = "[none]";
                if (null != newState)
                {
                    newStateName = newState.Name;
                }
                OnTransitionFailed(string.Format("State transition failed from '{0}' to '{1}'.", currentStateName, newStateName));
            }
        }

        /// <summary>
        /// A read-only view over the live list: callers cannot add or remove states.
        /// </summary>
        public IList<IState> StatesReadonly
        {
            get { return mAllStates.AsReadOnly(); }
        }

        /// <summary>
        /// Null until the first successful transition.
        /// </summary>
        public IState Current
        {
            get { return mCurrentState; }
        }

       
        #endregion IStateMachine members
    }
}
