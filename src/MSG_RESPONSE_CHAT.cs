/*
 * A response laid out in declared order with 1-byte packing: a long user id, then the name and
 * content as fixed byte buffers of MAX_NAME and CHAT_MESSAGE bytes.
 */
using System.Runtime.InteropServices;

/// <summary>
/// A private chat line from UserId.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_RESP_CHAT)]
public class MSG_RESPONSE_CHAT : BaseMsg
{
  public long UserId;
  [MarshalAs(UnmanagedType.ByValArray, SizeConst = CCMafiaMsgConstants.MAX_NAME)] public byte[] Name;
  [MarshalAs(UnmanagedType.ByValArray, SizeConst = CCMafiaMsgConstants.CHAT_MESSAGE)] public byte[] Content;

  public MSG_RESPONSE_CHAT()
  {
    // Both buffers start at full length and zeroed, as ByValArray marshalling needs.
    Name = new byte[CCMafiaMsgConstants.MAX_NAME];
    Content = new byte[CCMafiaMsgConstants.CHAT_MESSAGE];
  }
}
