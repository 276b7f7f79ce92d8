/*
 * A response laid out in declared order with 1-byte packing: a length int, then
 * MAX_WALL_UPDATE_COUNT ushorts.
 */
using System.Runtime.InteropServices;

/// <summary>
/// The walls upgraded.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_RESP_UPGRADEWALL)]
public class MSG_RESP_UPGRADEWALL : BaseMsg
{
  public int DataLen;
  [MarshalAs(UnmanagedType.ByValArray, SizeConst = CCMafiaMsgConstants.MAX_WALL_UPDATE_COUNT)] public ushort[] Data;

  public MSG_RESP_UPGRADEWALL()
  {
    // The ushort array is allocated at full size, as ByValArray marshalling needs.
    Data = new ushort[CCMafiaMsgConstants.MAX_WALL_UPDATE_COUNT];
  }
}
