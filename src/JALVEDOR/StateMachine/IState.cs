/*
 * State contract with enter, per-step process and exit hooks, plus disposal.
 */
namespace JALVEDOR.StateMachine
{
    using UnityEngine;

    public interface IState
    {
        void OnEnter();
        void OnProcess();
        void OnExit();

        void Dispose();
    }
}
