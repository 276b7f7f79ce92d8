/*
 * Logging contract: IsLoggable tests an int level, and Log accepts strings either alone or with a
 * level and a component.
 */
namespace JALVEDOR.Log
{
    public interface ILogger
    {
        #region Properties

        #endregion


        #region API

        bool IsLoggable ( int pLevel );

        void Log ( params string[] pArgs );

        void Log ( int pLevel, string pComponent, params string[] pArgs );

        #endregion
    }
}
