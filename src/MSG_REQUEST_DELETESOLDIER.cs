using System.Runtime.InteropServices;

/// <summary>
/// Dismisses a trained soldier. Answered by MSG_RESP_DELETESOLDIER.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_REQUEST_DELETESOLDIER)]
public class MSG_REQUEST_DELETESOLDIER : BaseRequestMsg
{
  public int BuildingIndexId;
  public int SoldierId;
}
