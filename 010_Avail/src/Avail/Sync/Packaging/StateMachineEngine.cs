/*
 * Declares states that carry transition rules and allowed targets, and a machine that moves
 * between them by state object or by name. The machine reports success or failure through its two
 * events.
 */
using System;
using System.Collections.Generic;

namespace Avail.Sync.Packaging
{
	internal interface IState
	{
		String Name { get; set; }
		List<IRule> TransitionRules { get; set; }
		List<IState> AllowedTransitions { get; set; }
		bool CanBeChangedTo(IState state);
		bool IsInitState { get; }
		bool HasAllTransitionRulesMet();
	}

	internal interface IStateMachine
	{
		event TransitionCompleteHandler TransitionComplete;
		event TransitionFailedHandler TransitionFailed;

		void Transition(IState newState);
		void Transition(string newState);
		IList<IState> StatesReadonly { get; }
		void Init();
		IState TransitionSourceState { get; }
		IState Current { get; }
	}
}
