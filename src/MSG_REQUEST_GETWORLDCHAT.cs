using System.Runtime.InteropServices;

/// <summary>
/// Polls the world chat. Answered by MSG_RESP_GETWORLDCHAT.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_REQUEST_GETWORLDCHAT)]
public class MSG_REQUEST_GETWORLDCHAT : BaseRequestMsg
{
}
