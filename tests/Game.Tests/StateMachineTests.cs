/*
 * Checks that StateMachine defers a requested change until the next UpdateMachine call, then runs
 * the old state's exit, the new state's entry and its first process in one update, with the
 * machine's events interleaved.
 */
using System.Collections.Generic;
using JALVEDOR.StateMachine;
using Xunit;

namespace Game.Tests
{
	public class StateMachineTests
	{
		/// <summary>
		/// Logs each callback as name plus method into a shared list, so the order across both
		/// states can be asserted.
		/// </summary>
		class RecordingState : IState
		{
			readonly string name;
			readonly List<string> calls;

			public RecordingState(string pName, List<string> pCalls)
			{
				name = pName;
				calls = pCalls;
			}

			public void OnEnter() { calls.Add(name + ".Enter"); }
			public void OnProcess() { calls.Add(name + ".Process"); }
			public void OnExit() { calls.Add(name + ".Exit"); }
			public void Dispose() { calls.Add(name + ".Dispose"); }
		}

		[Fact]
		public void AChangeTakesPlaceAtTheNextUpdateWithItsEvents()
		{
			List<string> calls = new List<string>();
			StateMachine<int> machine = new StateMachine<int>();
			RecordingState idle = new RecordingState("idle", calls);
			RecordingState moving = new RecordingState("moving", calls);
			machine.AddState(0, idle);
			machine.AddState(100, moving);
			// The handlers write to the same list, which places the events among the state
			// callbacks.
			machine.StateLeft += (IState pState) => calls.Add("left " + (pState == idle ? "idle" : "moving"));
			machine.EnteringState += (IState pState) => calls.Add("entering " + (pState == idle ? "idle" : "moving"));

			machine.StartMachine(0);
			machine.UpdateMachine();
			machine.ChangeToState(100);

			Assert.True(machine.IsChangingState);
			Assert.Same(idle, machine.CurrentState);

			machine.UpdateMachine();

			Assert.False(machine.IsChangingState);
			Assert.Same(moving, machine.CurrentState);
			// EnteringState precedes OnEnter, StateLeft follows OnExit, and Dispose is never
			// logged.
			Assert.Equal(new[] { "entering idle", "idle.Enter", "idle.Process", "idle.Exit", "left idle", "entering moving", "moving.Enter", "moving.Process" }, calls);
		}
	}
}
