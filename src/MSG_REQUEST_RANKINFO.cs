using System.Runtime.InteropServices;

/// <summary>
/// Asks for a page of a ranking. Answered by MSG_RESP_RANKINFO.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_REQUEST_RANKINFO)]
public class MSG_REQUEST_RANKINFO : BaseRequestMsg
{
  public long UserId;
  public int Type;
  public int PageId;
}
