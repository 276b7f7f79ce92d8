using System.Runtime.InteropServices;

/// <summary>
/// LoginResult 0 means signed in.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_GAMESERVER_LOGINRESP)]
public class MSG_GAMESERVER_LOGINRESP : BaseMsg
{
  public int LoginResult;
}
