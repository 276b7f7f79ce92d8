using System.Runtime.InteropServices;

/// <summary>
/// Buys one more hero slot. Answered by MSG_RESP_ADDHEROGRID.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_REQUEST_ADDHEROGRID)]
public class MSG_REQUEST_ADDHEROGRID : BaseRequestMsg
{
}
