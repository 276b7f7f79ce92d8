/*
 * Implements the context life cycle as callback pairs. Each public call stores the caller's
 * callback and runs a virtual hook, and the matching Done method calls that callback once and
 * clears it. Subclasses can complete a hook later, for example after loading, by calling the Done
 * method themselves.
 */
using System;

namespace JALVEDOR.GameContext
{
	public class BasicContext : IGameContext
	{
		/// <summary>
		/// A single slot shared by all four operations, so starting a second operation before the
		/// first's Done replaces the first callback.
		/// </summary>
		private Action<IGameContext> contextCallback = null;

		public BasicContext()
		{

		}

		public void Start(Action<IGameContext> pCallback)
		{
			contextCallback = pCallback;
			OnStart();
		}

		public void Finish(Action<IGameContext> pCallback)
		{
			contextCallback = pCallback;
			OnFinish();
		}

		public void Activate(Action<IGameContext> pCallback)
		{
			contextCallback = pCallback;
			OnActivate();
		}

		public void Deactivate(Action<IGameContext> pCallback)
		{
			contextCallback = pCallback;
			OnDeactivate();
		}

		#region Individual Event Processors
		protected virtual void OnStart()
		{
			OnStartDone();
		}

		/// <summary>
		/// Frees unreferenced assets before reporting; the Deactivate and Finish paths skip this
		/// step.
		/// </summary>
		protected void OnStartDone()
		{
			UnityEngine.Resources.UnloadUnusedAssets();
			contextCallback(this);
			contextCallback = null;
		}

		protected virtual void OnActivate()
		{
			OnActivateDone();
		}

		protected void OnActivateDone()
		{
			UnityEngine.Resources.UnloadUnusedAssets();
			contextCallback(this);
			contextCallback = null;
		}

		protected virtual void OnDeactivate()
		{
			OnDeactivateDone();
		}

		protected void OnDeactivateDone()
		{
			contextCallback(this);
			contextCallback = null;
		}

		protected virtual void OnFinish()
		{
			OnFinishDone();
		}

		protected void OnFinishDone()
		{
			contextCallback(this);
			contextCallback = null;
		}
		#endregion
	}
}
