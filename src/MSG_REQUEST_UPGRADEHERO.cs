using System.Runtime.InteropServices;

/// <summary>
/// Upgrades a hero by consuming the first DelHeroLen heroes of DelHeroIndexId. Answered by
/// MSG_RESP_UPGRADEHERO.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_REQUEST_UPGRADEHERO)]
public class MSG_REQUEST_UPGRADEHERO : BaseRequestMsg
{
  public int HeroIndexId;
  public uint DelHeroLen;
  [MarshalAs(UnmanagedType.ByValArray, SizeConst = CCMafiaMsgConstants.MAX_UPGRADEHERODELNUM)] public int[] DelHeroIndexId;

  public MSG_REQUEST_UPGRADEHERO()
  {
    DelHeroIndexId = new int[CCMafiaMsgConstants.MAX_UPGRADEHERODELNUM];
  }
}
