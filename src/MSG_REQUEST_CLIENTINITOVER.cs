using System.Runtime.InteropServices;

/// <summary>
/// Sent once the role has been received.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_REQUEST_CLIENTINITOVER)]
public class MSG_REQUEST_CLIENTINITOVER : BaseRequestMsg
{
}
