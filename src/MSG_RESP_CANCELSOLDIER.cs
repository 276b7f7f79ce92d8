using System.Runtime.InteropServices;

/// <summary>
/// The soldier left the queue; NeedTime is the queue's remaining time.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_RESP_CANCELSOLDIER)]
public class MSG_RESP_CANCELSOLDIER : BaseMsg
{
  public int BuildingIndexId;
  public int SoldierId;
  public int NeedTime;
}
