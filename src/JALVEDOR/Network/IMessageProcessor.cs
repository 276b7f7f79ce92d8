/*
 * Reads messages from a ByteQueue and reports whether one is available.
 */
namespace JALVEDOR.Network
{
    using UnityEngine;

    public interface IMessageProcessor
    {
        IMessage ReadMessageFromQueue(ByteQueue pQueue);

        bool HasMessage(ByteQueue pQueue);
    }
}
