/*
 * A response laid out in declared order with 1-byte packing: page id, count and length ints, then
 * a fixed array of MAX_EMAIL_COUNT entries.
 */
using System.Runtime.InteropServices;

/// <summary>
/// A page of battle reports.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_RESP_EMAILINFO)]
public class MSG_RESP_EMAILINFO : BaseMsg
{
  public int PageId;
  public int EmailCount;
  public int DataLen;
  [MarshalAs(UnmanagedType.ByValArray, SizeConst = CCMafiaMsgConstants.MAX_EMAIL_COUNT)] public MSG_RESP_EMAILINFO_TEMP[] Data;

  public MSG_RESP_EMAILINFO()
  {
    Data = new MSG_RESP_EMAILINFO_TEMP[CCMafiaMsgConstants.MAX_EMAIL_COUNT];
    // Init runs on every slot, used or not, because marshalling writes the whole array.
    for(int i = 0; i < CCMafiaMsgConstants.MAX_EMAIL_COUNT; ++i)
    {
      Data[i].Init();
    }
  }
}
