using System.Runtime.InteropServices;

/// <summary>
/// The arena battle chances and when they refill (seconds).
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_RESP_ADDRACINGNUM)]
public class MSG_RESP_ADDRACINGNUM : BaseMsg
{
  public int RacingNum;
  public uint RacingRefreshTime;
}
