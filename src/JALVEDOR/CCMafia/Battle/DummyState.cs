/*
 * Provides a state whose enter, process, exit, debug-fill and dispose calls all do nothing, for
 * use wherever an IDebugState is required but no behaviour is wanted.
 */
using JALVEDOR.CCMafia.StateMachine;
using UnityEngine;

namespace JALVEDOR.CCMafia.Battle
{
	public class DummyState : IDebugState
	{
        public DummyState()
		{}

        #region IState implementation
        public void OnEnter()
        {
		}

        public void OnProcess()
        {
        }

        public void OnExit()
        {
		}
		#endregion

		#region IDebugState implementation
		public void FillDebugStateData(StateDebugData pDebugData)
		{
		}
		#endregion
		
		#region IDisposable implementation
		public void Dispose()
		{
		}
		#endregion

	}
}
