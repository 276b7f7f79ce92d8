using System.Runtime.InteropServices;

/// <summary>
/// Takes one soldier out of the training queue. Answered by MSG_RESP_CANCELSOLDIER.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_REQUEST_CANCELSOLDIER)]
public class MSG_REQUEST_CANCELSOLDIER : BaseRequestMsg
{
  public int BuildingIndexId;
  public int SoldierId;
}
