/*
 * Checks how GameContextManager runs its stack of contexts. RecordingContext logs each Start,
 * Finish, Activate and Deactivate call under its name and calls back at once, so every transition
 * can complete within the frames that follow. The test pushes, replaces and pops, running six
 * frames after each call. It measures the stack against the count it found at the start, because
 * other contexts may already be on it.
 */
using System;
using System.Collections.Generic;
using JALVEDOR.GameContext;
using Xunit;

namespace Game.Tests
{
	public class ContextStackTests
	{
		class RecordingContext : IGameContext
		{
			/// <summary>
			/// Holds the calls in the order the manager made them, such as "first.Start".
			/// </summary>
			public readonly List<string> Calls = new List<string>();
			readonly string name;

			public RecordingContext(string pName)
			{
				name = pName;
			}

			/// <summary>
			/// Calling back at once means the manager never waits on this context.
			/// </summary>
			public void Start(Action<IGameContext> pCallback) { Calls.Add(name + ".Start"); pCallback(this); }
			public void Finish(Action<IGameContext> pCallback) { Calls.Add(name + ".Finish"); pCallback(this); }
			public void Activate(Action<IGameContext> pCallback) { Calls.Add(name + ".Activate"); pCallback(this); }
			public void Deactivate(Action<IGameContext> pCallback) { Calls.Add(name + ".Deactivate"); pCallback(this); }
		}

		[Fact]
		public void PushPopAndReplaceRunTheContextsInOrderFrameByFrame()
		{
			GameContextManager manager = GameContextManager.Instance;
			int baseCount = manager.ContextCount;
			RecordingContext first = new RecordingContext("first");
			RecordingContext second = new RecordingContext("second");
			RecordingContext third = new RecordingContext("third");

			manager.PushContext(first);
			Frames.Run(6);
			Assert.Same(first, manager.GetCurrentContext<RecordingContext>());
			manager.PushContext(second);
			Frames.Run(6);
			Assert.Same(second, manager.GetCurrentContext<RecordingContext>());
			// Pushing second leaves first on the stack deactivated rather than finished, so its
			// last logged call is Deactivate.
			Assert.Equal(new[] { "first.Deactivate" }, first.Calls.GetRange(first.Calls.Count - 1, 1));

			manager.ReplaceContext(third);
			Frames.Run(6);
			Assert.Same(third, manager.GetCurrentContext<RecordingContext>());
			Assert.Contains("second.Finish", second.Calls);
			// The replace swaps second for third, so the stack stays at two above the starting
			// count.
			Assert.Equal(baseCount + 2, manager.ContextCount);

			manager.PopContext();
			Frames.Run(6);
			Assert.Same(first, manager.GetCurrentContext<RecordingContext>());
			Assert.Contains("third.Finish", third.Calls);
			// Popping third makes first current again, and its last logged call is Activate.
			Assert.Equal("first.Activate", first.Calls[first.Calls.Count - 1]);
			manager.PopContext();
			Frames.Run(6);
			// The second pop removes first, bringing the stack back to the starting count.
			Assert.Equal(baseCount, manager.ContextCount);
		}
	}
}
