/*
 * Context lifecycle of start, finish, activate and deactivate. Every step takes a callback that
 * receives the context itself, so completion can be reported after the call returns.
 */
using System;

namespace JALVEDOR.GameContext
{
    public interface IGameContext
    {
        #region API

        void Start ( Action<IGameContext> pCallback );

        void Finish ( Action<IGameContext> pCallback );

        void Activate ( Action<IGameContext> pCallback );

        void Deactivate ( Action<IGameContext> pCallback );

        #endregion
    }
}
