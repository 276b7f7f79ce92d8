using System.Runtime.InteropServices;

/// <summary>
/// Rerolls (Type 0) or confirms (Type 1) a hero's talent. Answered by MSG_RESP_REFRESHHEROTALENT2.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_REQUEST_REFRESHHEROTALENT2)]
public class MSG_REQUEST_REFRESHHEROTALENT2 : BaseRequestMsg
{
  public int HeroIndexId;
  public int Type;
}
