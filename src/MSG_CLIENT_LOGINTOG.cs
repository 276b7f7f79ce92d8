/*
 * Defines a request whose fields are marshalled in declaration order with no padding, so their
 * sizes and order set its byte layout.
 */
using System.Runtime.InteropServices;

/// <summary>
/// Game-server sign-in with the session key. Answered by MSG_GAMESERVER_LOGINRESP.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_CLIENT_LOGINTOG)]
public class MSG_CLIENT_LOGINTOG : BaseRequestMsg
{
  public long UserId;
  public uint Version;
  public byte WebFlag;
  [MarshalAs(UnmanagedType.ByValArray, SizeConst = CCMafiaMsgConstants.SESSIONKEY_LENGTH)] public byte[] SessionKey;

  public MSG_CLIENT_LOGINTOG()
  {
    // Allocated at the fixed length so the array matches SizeConst before the message is
    // marshalled.
    SessionKey = new byte[CCMafiaMsgConstants.SESSIONKEY_LENGTH];
  }
}
