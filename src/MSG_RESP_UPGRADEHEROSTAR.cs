using System.Runtime.InteropServices;

/// <summary>
/// The hero's new type id.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_RESP_UPGRADEHEROSTAR)]
public class MSG_RESP_UPGRADEHEROSTAR : BaseMsg
{
  public int HeroIndexId;
  public int HeroId;
}
