/*
 * A response laid out in declared order with 1-byte packing: a length int, then a fixed array of
 * MAX_FRIENDNUM friend entries.
 */
using System.Runtime.InteropServices;

/// <summary>
/// The friends list.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_RESP_FRIENDLIST)]
public class MSG_RESP_FRIENDLIST : BaseMsg
{
  public int DataLen;
  [MarshalAs(UnmanagedType.ByValArray, SizeConst = CCMafiaMsgConstants.MAX_FRIENDNUM)] public FriendChatUserInfo[] Data;

  public MSG_RESP_FRIENDLIST()
  {
    Data = new FriendChatUserInfo[CCMafiaMsgConstants.MAX_FRIENDNUM];
    for(int i = 0; i < CCMafiaMsgConstants.MAX_FRIENDNUM; ++i)
    {
      // Each entry gets zeroed Name and ConsortiaName buffers of MAX_NAME bytes, set through the
      // array slot in place, so that the whole array can be marshalled.
      Data[i].Name = new byte[CCMafiaMsgConstants.MAX_NAME];
      Data[i].ConsortiaName = new byte[CCMafiaMsgConstants.MAX_NAME];
    }
  }
}
