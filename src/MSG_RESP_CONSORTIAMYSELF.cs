using System.Runtime.InteropServices;

/// <summary>
/// The own guild membership.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_RESP_CONSORTIAMYSELF)]
public class MSG_RESP_CONSORTIAMYSELF : BaseMsg
{
}
