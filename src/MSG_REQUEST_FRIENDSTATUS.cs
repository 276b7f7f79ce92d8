using System.Runtime.InteropServices;

/// <summary>
/// Asks whether the first FriendLen users of Friend are online. Answered by MSG_RESP_FRIENDSTATUS.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_REQUEST_FRIENDSTATUS)]
public class MSG_REQUEST_FRIENDSTATUS : BaseRequestMsg
{
  public int FriendLen;
  [MarshalAs(UnmanagedType.ByValArray, SizeConst = CCMafiaMsgConstants.MAX_FRIENDNUM)] public long[] Friend;

  public MSG_REQUEST_FRIENDSTATUS()
  {
    Friend = new long[CCMafiaMsgConstants.MAX_FRIENDNUM];
  }
}
