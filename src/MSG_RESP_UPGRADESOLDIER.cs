using System.Runtime.InteropServices;

/// <summary>
/// The upgrade started; NeedTime in seconds.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_RESP_UPGRADESOLDIER)]
public class MSG_RESP_UPGRADESOLDIER : BaseMsg
{
  public int SoldierId;
  public int NeedTime;
}
