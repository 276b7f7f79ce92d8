using System.Runtime.InteropServices;

/// <summary>
/// A shop purchase; Type 0 is protection with Id the offer. Answered by MSG_RESP_BUILDINGSHOPING.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_REQUEST_BUILDINGSHOPING)]
public class MSG_REQUEST_BUILDINGSHOPING : BaseRequestMsg
{
  public int Type;
  public int Id;
}
