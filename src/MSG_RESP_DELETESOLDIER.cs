/*
 * Answers MSG_REQUEST_DELETESOLDIER, echoing its barrack and soldier ids in the request's field
 * order.
 */
using System.Runtime.InteropServices;

/// <summary>
/// The soldier was dismissed.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_RESP_DELETESOLDIER)]
public class MSG_RESP_DELETESOLDIER : BaseMsg
{
  public int BuildingIndexId;
  public int SoldierId;
}
