using System.Runtime.InteropServices;

/// <summary>
/// The number of unread battle reports.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_RESP_NEWEMAILNOTICE)]
public class MSG_RESP_NEWEMAILNOTICE : BaseMsg
{
  public int NewEmailCount;
}
