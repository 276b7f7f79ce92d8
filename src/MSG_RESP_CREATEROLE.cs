using System.Runtime.InteropServices;

/// <summary>
/// ErrorCode 0 with the name taken; 4 and 5 are refusals.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_RESP_CREATEROLE)]
public class MSG_RESP_CREATEROLE : BaseMsg
{
  public int ErrorCode;
  [MarshalAs(UnmanagedType.ByValArray, SizeConst = CCMafiaMsgConstants.MAX_NAME)] public byte[] Name;

  public MSG_RESP_CREATEROLE()
  {
    Name = new byte[CCMafiaMsgConstants.MAX_NAME];
  }
}
