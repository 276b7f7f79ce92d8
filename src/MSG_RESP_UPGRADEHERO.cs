/*
 * A response laid out in declared order with 1-byte packing: one embedded hero record, a length,
 * then a fixed array of MAX_UPGRADEHERODELNUM ids.
 */
using System.Runtime.InteropServices;

/// <summary>
/// The upgraded hero and the heroes consumed.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_RESP_UPGRADEHERO)]
public class MSG_RESP_UPGRADEHERO : BaseMsg
{
  public MSG_RESP_HEROINFO_TEMP Data;
  public uint DelHeroLen;
  [MarshalAs(UnmanagedType.ByValArray, SizeConst = CCMafiaMsgConstants.MAX_UPGRADEHERODELNUM)] public int[] DelHeroIndexId;

  public MSG_RESP_UPGRADEHERO()
  {
    // The id array is allocated at full size, as ByValArray marshalling needs.
    DelHeroIndexId = new int[CCMafiaMsgConstants.MAX_UPGRADEHERODELNUM];
  }
}
