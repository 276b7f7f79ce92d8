using System.Runtime.InteropServices;

/// <summary>
/// Buys one more builder. Answered by MSG_RESP_ADDBUILDINGQUEUE.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_REQUEST_ADDBUILDINGQUEUE)]
public class MSG_REQUEST_ADDBUILDINGQUEUE : BaseRequestMsg
{
}
