using System.Runtime.InteropServices;

/// <summary>
/// Swaps a tower for another tower type. Answered by MSG_RESP_CHANGEBUILDING.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_REQUEST_CHANGEBUILDING)]
public class MSG_REQUEST_CHANGEBUILDING : BaseRequestMsg
{
  public int BuildingTypeId;
  public int InstanceIndexId;
}
