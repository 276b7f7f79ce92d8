using System.Runtime.InteropServices;

/// <summary>
/// Queues soldiers, paid with gems when CreditFlag is 1. Answered by MSG_RESP_CREATESOLDIER.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_REQUEST_CREATESOLDIER)]
public class MSG_REQUEST_CREATESOLDIER : BaseRequestMsg
{
  public int BuildingIndexId;
  public int SoldierId;
  public sbyte SoldierNum;
  public sbyte CreditFlag;
}
