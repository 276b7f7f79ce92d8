using System.Runtime.InteropServices;

/// <summary>
/// The login server's refusal; its body is empty.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_CLIENT_LOGINTOLRESP)]
public class MSG_CLIENT_LOGINTOLRESP : BaseMsg
{
}
