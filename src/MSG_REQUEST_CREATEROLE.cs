using System.Runtime.InteropServices;

/// <summary>
/// Names the role (UTF-8, zero-padded). Answered by MSG_RESP_CREATEROLE.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_REQUEST_CREATEROLE)]
public class MSG_REQUEST_CREATEROLE : BaseRequestMsg
{
  [MarshalAs(UnmanagedType.ByValArray, SizeConst = CCMafiaMsgConstants.MAX_NAME)] public byte[] Name;

  public MSG_REQUEST_CREATEROLE()
  {
    Name = new byte[CCMafiaMsgConstants.MAX_NAME];
  }
}
