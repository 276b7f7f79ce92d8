using System.Runtime.InteropServices;

/// <summary>
/// The number of bought hero slots.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_RESP_ADDHEROGRID)]
public class MSG_RESP_ADDHEROGRID : BaseMsg
{
  public int ChargeHeroNum;
}
