/*
 * A response laid out in declared order with 1-byte packing: a user id, a length int, then a fixed
 * array of MAX_BUILDING_COUNT binding entries.
 */
using System.Runtime.InteropServices;

/// <summary>
/// A user's building bindings.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_RESP_BUILDINGBINDHERO)]
public class MSG_RESP_BUILDINGBINDHERO : BaseMsg
{
  public long UserId;
  public int DataLen;
  [MarshalAs(UnmanagedType.ByValArray, SizeConst = CCMafiaMsgConstants.MAX_BUILDING_COUNT)] public MSG_BUILDINGBINDHERO[] Data;

  public MSG_RESP_BUILDINGBINDHERO()
  {
    Data = new MSG_BUILDINGBINDHERO[CCMafiaMsgConstants.MAX_BUILDING_COUNT];
    // Every slot is initialised, not only the first DataLen, because marshalling writes the whole
    // array.
    for(int i = 0; i < CCMafiaMsgConstants.MAX_BUILDING_COUNT; ++i)
    {
      Data[i].Init();
    }
  }
}
