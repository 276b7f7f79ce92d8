using System.Runtime.InteropServices;

/// <summary>
/// Login-server sign-in: the platform id and its session key. Answered by MSG_LOGINSERVER_VALIDATE,
/// or MSG_CLIENT_LOGINTOLRESP on refusal.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_CLIENT_LOGINTOL)]
public class MSG_CLIENT_LOGINTOL : BaseRequestMsg
{
  public long UserId;
  public uint Version;
  [MarshalAs(UnmanagedType.ByValArray, SizeConst = CCMafiaMsgConstants.SESSIONKEY_LENGTH)] public byte[] SessionKey;

  public MSG_CLIENT_LOGINTOL()
  {
    SessionKey = new byte[CCMafiaMsgConstants.SESSIONKEY_LENGTH];
  }
}
