/*
 * Network message contract: a type id, a size, and writing its bytes to an array or a ByteQueue.
 */
namespace JALVEDOR.Network
{
    using UnityEngine;

    public interface IMessage
    {
        int GetTypeId();
        int GetSize();
        int GetBytes(byte[] pBytes, int pOffset);
        void OnDispose();
        void WriteToByteQueue(ByteQueue pQueue);
    }
}
