/*
 * A response laid out in declared order with 1-byte packing: the building index, a length int,
 * then a fixed array of MAX_BUILDSOLDIERQUEUE queue entries.
 */
using System.Runtime.InteropServices;

/// <summary>
/// A barrack's training queue.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_RESP_BUILDSOLDIERINFO)]
public class MSG_RESP_BUILDSOLDIERINFO : BaseMsg
{
  public int BuildingIndexId;
  public int DataLen;
  [MarshalAs(UnmanagedType.ByValArray, SizeConst = CCMafiaMsgConstants.MAX_BUILDSOLDIERQUEUE)] public MSG_RESP_BUILDSOLDIERINFO_TEMP[] Data;

  public MSG_RESP_BUILDSOLDIERINFO()
  {
    // The entries keep their default values; no setup runs on them.
    Data = new MSG_RESP_BUILDSOLDIERINFO_TEMP[CCMafiaMsgConstants.MAX_BUILDSOLDIERQUEUE];
  }
}
