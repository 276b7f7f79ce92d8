using System.Runtime.InteropServices;

/// <summary>
/// The login server's acceptance: the game server to connect to (Ip is a zero-terminated string)
/// and the user id the game server knows.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_LOGINSERVER_VALIDATE)]
public class MSG_LOGINSERVER_VALIDATE : BaseMsg
{
  public long UserId;
  [MarshalAs(UnmanagedType.ByValArray, SizeConst = CCMafiaMsgConstants.IP_LENGTH)] public byte[] Ip;
  public int Port;

  public MSG_LOGINSERVER_VALIDATE()
  {
    Ip = new byte[CCMafiaMsgConstants.IP_LENGTH];
  }
}
