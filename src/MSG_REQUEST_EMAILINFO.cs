using System.Runtime.InteropServices;

/// <summary>
/// Asks for a page of battle reports. Answered by MSG_RESP_EMAILINFO.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_REQUEST_EMAILINFO)]
public class MSG_REQUEST_EMAILINFO : BaseRequestMsg
{
  public int PageId;
}
