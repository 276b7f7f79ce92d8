using System.Runtime.InteropServices;

/// <summary>
/// One queued soldier finished training.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_RESP_SOLDIERCOMPLETE)]
public class MSG_RESP_SOLDIERCOMPLETE : BaseMsg
{
  public int BuildingIndexId;
  public int SoldierId;
}
