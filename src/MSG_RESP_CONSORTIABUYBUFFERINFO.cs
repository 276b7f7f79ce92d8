using System.Runtime.InteropServices;

/// <summary>
/// The guild's bought boosts.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_RESP_CONSORTIABUYBUFFERINFO)]
public class MSG_RESP_CONSORTIABUYBUFFERINFO : BaseMsg
{
}
