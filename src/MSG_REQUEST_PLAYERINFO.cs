using System.Runtime.InteropServices;

/// <summary>
/// Asks for a user's role, heroes, buildings and soldiers.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_REQUEST_PLAYERINFO)]
public class MSG_REQUEST_PLAYERINFO : BaseRequestMsg
{
  public long UserId;
}
