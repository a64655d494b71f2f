/*
 * Declares the rule check a state machine runs against a state, plus the callbacks raised before,
 * after and on the outcome of a transition.
 */
using System;

namespace Avail.Sync.Packaging
{
	internal interface IRule
	{
		bool IsMetBy(IStateMachine machine, IState state);
	}

	internal delegate void BeforeTransitionHandler(Object sender);
	internal delegate void AfterTransitionHandler(Object sender);

	internal delegate void TransitionCompleteHandler(Object sender, string newState);
  internal delegate void TransitionFailedHandler(Object sender, string reason);
}
