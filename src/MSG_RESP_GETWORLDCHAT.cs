/*
 * A response laid out in declared order with 1-byte packing: a length int, then a fixed array of
 * MAX_WORLDCHATNUM chat entries.
 */
using System.Runtime.InteropServices;

/// <summary>
/// The latest world chat lines.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_RESP_GETWORLDCHAT)]
public class MSG_RESP_GETWORLDCHAT : BaseMsg
{
  public int DataLen;
  [MarshalAs(UnmanagedType.ByValArray, SizeConst = CCMafiaMsgConstants.MAX_WORLDCHATNUM)] public MSG_RESP_GETWORLDCHAT_TEMP[] Data;

  public MSG_RESP_GETWORLDCHAT()
  {
    Data = new MSG_RESP_GETWORLDCHAT_TEMP[CCMafiaMsgConstants.MAX_WORLDCHATNUM];
    for(int i = 0; i < CCMafiaMsgConstants.MAX_WORLDCHATNUM; ++i)
    {
      // Init runs on every slot, used or not, because marshalling writes the whole array.
      Data[i].Init();
    }
  }
}
