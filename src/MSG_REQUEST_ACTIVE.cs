using System.Runtime.InteropServices;

/// <summary>
/// The keep-alive ping.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_REQUEST_ACTIVE)]
public class MSG_REQUEST_ACTIVE : BaseRequestMsg
{
}
