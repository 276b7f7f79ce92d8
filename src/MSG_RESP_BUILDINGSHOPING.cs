using System.Runtime.InteropServices;

/// <summary>
/// Protection left, in seconds.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_RESP_BUILDINGSHOPING)]
public class MSG_RESP_BUILDINGSHOPING : BaseMsg
{
  public int ProtectTime;
}
