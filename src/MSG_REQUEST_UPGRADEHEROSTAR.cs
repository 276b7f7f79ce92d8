/*
 * A request message laid out in declared field order with 1-byte packing, so there is no padding
 * between the fields. The id array always marshals as MAX_UPGRADEHEROSTARNUM ints.
 */
using System.Runtime.InteropServices;

/// <summary>
/// Raises a hero's star. Answered by MSG_RESP_UPGRADEHEROSTAR.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_REQUEST_UPGRADEHEROSTAR)]
public class MSG_REQUEST_UPGRADEHEROSTAR : BaseRequestMsg
{
  public int HeroIndexId;
  public uint DelHeroLen;
  [MarshalAs(UnmanagedType.ByValArray, SizeConst = CCMafiaMsgConstants.MAX_UPGRADEHEROSTARNUM)] public int[] DelHeroIndexId;

  public MSG_REQUEST_UPGRADEHEROSTAR()
  {
    // ByValArray marshalling needs at least SizeConst elements, so the array is allocated at full
    // size.
    DelHeroIndexId = new int[CCMafiaMsgConstants.MAX_UPGRADEHEROSTARNUM];
  }
}
