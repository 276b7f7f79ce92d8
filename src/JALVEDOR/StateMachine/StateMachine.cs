using System;
using System.Collections.Generic;

namespace JALVEDOR.StateMachine
{
	/// <summary>
	/// States registered under ids of type T. A change asked for with ChangeToState takes place at
	/// the next UpdateMachine, so the caller can still set up the new state before it is entered.
	/// </summary>
	public class StateMachine<T>
	{
		#region Fields

		private readonly Dictionary<T, IState> states = new Dictionary<T, IState>();
		private T nextStateId;

		#endregion


		#region Events

		/// <summary>
		/// Raised with the new state just before its OnEnter; CurrentState is already the new
		/// state.
		/// </summary>
		public event Action<IState> EnteringState;

		/// <summary>
		/// Raised with the old state right after its OnExit.
		/// </summary>
		public event Action<IState> StateLeft;

		#endregion


		#region Properties

		public IState CurrentState { get; private set; }

		/// <summary>
		/// True from ChangeToState until the new state is entered.
		/// </summary>
		public bool IsChangingState { get; private set; }

		/// <summary>
		/// Real time, in seconds since the application started, at which StartMachine ran.
		/// </summary>
		public float StartTimestamp { get; private set; }

		#endregion


		#region Methods

		public void AddState(T pStateId, IState pState)
		{
			states[pStateId] = pState;
		}

		/// <summary>
		/// The state registered under pStateId, or null.
		/// </summary>
		public IState GetState(T pStateId)
		{
			IState state;
			states.TryGetValue(pStateId, out state);
			return state;
		}

		/// <summary>
		/// Enters the first state at once.
		/// </summary>
		public void StartMachine(T pStateId)
		{
			StartTimestamp = Time.realtimeSinceStartup;
			nextStateId = pStateId;
			EnterNextState();
		}

		/// <summary>
		/// Asks for a change to pStateId; a later call before the next update replaces the request.
		/// </summary>
		public void ChangeToState(T pStateId)
		{
			nextStateId = pStateId;
			IsChangingState = true;
		}

		/// <summary>
		/// Carries out a pending change, then processes the current state.
		/// </summary>
		public void UpdateMachine()
		{
			if (IsChangingState)
			{
				EnterNextState();
			}

			if (CurrentState != null)
			{
				CurrentState.OnProcess();
			}
		}

		/// <summary>
		/// Disposes every registered state and leaves the machine empty.
		/// </summary>
		public void Dispose()
		{
			foreach (IState state in states.Values)
			{
				state.Dispose();
			}
			states.Clear();
			CurrentState = null;
			IsChangingState = false;
		}

		private void EnterNextState()
		{
			IState nextState = GetState(nextStateId);

			if (CurrentState != null)
			{
				IState leftState = CurrentState;
				leftState.OnExit();
				if (StateLeft != null)
				{
					StateLeft(leftState);
				}
			}

			// Cleared before OnEnter, so a change asked for inside OnEnter stays pending.
			IsChangingState = false;
			CurrentState = nextState;

			if (nextState != null)
			{
				if (EnteringState != null)
				{
					EnteringState(nextState);
				}
				nextState.OnEnter();
			}
		}

		#endregion
	}
}
