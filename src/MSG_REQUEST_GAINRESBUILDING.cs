using System.Runtime.InteropServices;

/// <summary>
/// Collects a mine. Answered by MSG_RESP_GAINRESBUILDING.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_REQUEST_GAINRESBUILDING)]
public class MSG_REQUEST_GAINRESBUILDING : BaseRequestMsg
{
  public int IndexId;
}
