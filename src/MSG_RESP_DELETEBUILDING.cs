using System.Runtime.InteropServices;

/// <summary>
/// The removal started; NeedTime in seconds.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_RESP_DELETEBUILDING)]
public class MSG_RESP_DELETEBUILDING : BaseMsg
{
  public int IndexId;
  public int NeedTime;
}
