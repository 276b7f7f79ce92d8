using System.Runtime.InteropServices;

/// <summary>
/// Asks for the own arena state. Answered by MSG_RESP_RACINGINFO.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_REQUEST_RACINGINFO)]
public class MSG_REQUEST_RACINGINFO : BaseRequestMsg
{
  public long UserId;
}
