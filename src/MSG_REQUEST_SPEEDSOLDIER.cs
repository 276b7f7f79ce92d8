using System.Runtime.InteropServices;

/// <summary>
/// Finishes a barrack's training queue with gems.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_REQUEST_SPEEDSOLDIER)]
public class MSG_REQUEST_SPEEDSOLDIER : BaseRequestMsg
{
  public int BuildingIndexId;
}
