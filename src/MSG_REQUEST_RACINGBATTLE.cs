using System.Runtime.InteropServices;

/// <summary>
/// Challenges an arena opponent. Answered by MSG_RESP_RACINGBATTLE.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_REQUEST_RACINGBATTLE)]
public class MSG_REQUEST_RACINGBATTLE : BaseRequestMsg
{
  public long UserId;
  public long ObjUserId;
}
