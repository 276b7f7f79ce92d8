using System.Runtime.InteropServices;

/// <summary>
/// A chat line to the world (Type 0) or to ObjUserId (Type 1).
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_REQUEST_CHAT)]
public class MSG_REQUEST_CHAT : BaseRequestMsg
{
  public int Type;
  public long ObjUserId;
  [MarshalAs(UnmanagedType.ByValArray, SizeConst = CCMafiaMsgConstants.CHAT_MESSAGE)] public byte[] Content;

  public MSG_REQUEST_CHAT()
  {
    Content = new byte[CCMafiaMsgConstants.CHAT_MESSAGE];
  }
}
