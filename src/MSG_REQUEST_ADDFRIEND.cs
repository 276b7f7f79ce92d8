using System.Runtime.InteropServices;

/// <summary>
/// Adds (Type 0) or removes (Type 1) a friend.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_REQUEST_ADDFRIEND)]
public class MSG_REQUEST_ADDFRIEND : BaseRequestMsg
{
  public long ObjUserId;
  public int Type;
}
