/*
 * Internal contract with a single Dispose method, declared without inheriting IDisposable.
 */
namespace JALVEDOR.DC
{
    internal interface IDataContainer
    {
#region API

        void Dispose();

#endregion
    }
}
