using System;
using System.Collections.Generic;
using System.Linq;

namespace Avail.Sync.Packaging
{
	/// <summary>
	///		State object implementation
	/// </summary>
	internal class State : IState
	{
		#region Ctors and Dtors
		/// <summary>
		///		Initializes a new instance of the <see cref="State"/> class.
		/// </summary>
		/// <param name="name">Name of the state.</param>
		public State(string name) :
			this(name, false)
		{
		}

		/// <summary>
		///		Initializes a new instance of the <see cref="State"/> class.
		/// </summary>
		/// <param name="name">Name of the state.</param>
		/// <param name="defaultState">Whether this state is the first state.</param>
		public State(string name, bool defaultState)
		{
			this._name = name;
			this._initState = defaultState;
		}
		#endregion

		#region Instance fields
		private string _name;
		/// <summary>
		/// Both lists start null, and the setters keep the caller's list rather than a copy.
		/// </summary>
		private List<IState> _allowedTransitions;
		private List<IRule> _transitionRules;
		private bool _initState;
		#endregion

		#region IState Members

		string IState.Name
		{
			get
			{
				return _name;
			}
			set
			{
				_name = value;
			}
		}

		List<IRule> IState.TransitionRules
		{
			get
			{
				return _transitionRules;
			}
			set
			{
				_transitionRules = value;
			}
		}

		/// <summary>
		///		List of all the possible transition states.
		/// </summary>
		List<IState> IState.AllowedTransitions
		{
			get
			{
				return _allowedTransitions;
			}
			set
			{
				_allowedTransitions = value;
			}
		}

		/// <summary>
		/// AllowedTransitions must be assigned first, since the list starts null. State does not
		/// override Equals, so a State matches only the very same instance.
		/// </summary>
		bool IState.CanBeChangedTo(IState state)
		{
			return _allowedTransitions.Contains(state);
		}

		bool IState.HasAllTransitionRulesMet()
		{
			return true;
		}

		/// <summary>
		/// Fixed at construction; the one-argument constructor makes it false.
		/// </summary>
		bool IState.IsInitState { get { return _initState; } }
		#endregion
	}
}
