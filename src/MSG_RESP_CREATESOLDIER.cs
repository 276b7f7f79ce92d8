/*
 * Server reply to MSG_REQUEST_CREATESOLDIER, read as a packed sequential layout of four ints.
 */
using System.Runtime.InteropServices;

/// <summary>
/// Soldiers queued; NeedTime in seconds.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_RESP_CREATESOLDIER)]
public class MSG_RESP_CREATESOLDIER : BaseMsg
{
  public int BuildingIndexId;
  public int SoldierId;
  /// <summary>
  /// An int here, though the request sends SoldierNum as an sbyte.
  /// </summary>
  public int SoldierNum;
  public int NeedTime;
}
