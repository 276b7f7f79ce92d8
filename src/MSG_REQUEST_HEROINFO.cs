using System.Runtime.InteropServices;

/// <summary>
/// Asks for the own heroes. Answered by MSG_RESP_HEROINFO.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_REQUEST_HEROINFO)]
public class MSG_REQUEST_HEROINFO : BaseRequestMsg
{
}
