/*
 * A state machine state that can also fill in a StateDebugData object.
 */
using JALVEDOR.StateMachine;

namespace JALVEDOR.CCMafia.StateMachine
{
    public interface IDebugState : IState
    {
        void FillDebugStateData(StateDebugData pDebugData);
    }
}
