using System.Runtime.InteropServices;

/// <summary>
/// Starts a soldier upgrade. Answered by MSG_RESP_UPGRADESOLDIER.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_REQUEST_UPGRADESOLDIER)]
public class MSG_REQUEST_UPGRADESOLDIER : BaseRequestMsg
{
  public int SoldierId;
}
