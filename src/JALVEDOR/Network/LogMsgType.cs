/*
 * Log categories whose values are powers of two, so they can be combined with bitwise OR.
 */
namespace JALVEDOR.Network
{
    using UnityEngine;

    public enum LogMsgType
    {
        Error = 1,
        Warning = 2,
        Data = 4,
        ServerConnection = 8,
        MessageProcessor = 16,
        GameSpecific = 32
    }
}
