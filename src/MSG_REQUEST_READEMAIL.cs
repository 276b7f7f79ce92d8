using System.Runtime.InteropServices;

/// <summary>
/// Opens a battle report. Answered by MSG_RESP_READEMAIL.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_REQUEST_READEMAIL)]
public class MSG_REQUEST_READEMAIL : BaseRequestMsg
{
  public int AutoId;
}
