/*
 * A response laid out in declared order with 1-byte packing: a length int, then a fixed array of
 * MAX_FRIENDNUM status entries.
 */
using System.Runtime.InteropServices;

/// <summary>
/// Online state per user; GameServerId 255 is offline.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_RESP_FRIENDSTATUS)]
public class MSG_RESP_FRIENDSTATUS : BaseMsg
{
  public int FriendLen;
  [MarshalAs(UnmanagedType.ByValArray, SizeConst = CCMafiaMsgConstants.MAX_FRIENDNUM)] public MSG_RESP_FRIENDSTATUS_TEMP[] Friend;

  public MSG_RESP_FRIENDSTATUS()
  {
    Friend = new MSG_RESP_FRIENDSTATUS_TEMP[CCMafiaMsgConstants.MAX_FRIENDNUM];
    for(int i = 0; i < CCMafiaMsgConstants.MAX_FRIENDNUM; ++i)
    {
      // Every slot gets its zeroed Reseve array, not only the first FriendLen, because marshalling
      // writes the whole array.
      Friend[i].Reseve = new byte[6];
    }
  }
}
