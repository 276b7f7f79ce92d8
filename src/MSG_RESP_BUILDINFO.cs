using System.Runtime.InteropServices;

/// <summary>
/// A user's buildings; EndFlag above 0 marks the last message of the set.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_RESP_BUILDINFO)]
public class MSG_RESP_BUILDINFO : BaseMsg
{
  public long UserId;
  public int EndFlag;
  public int DataLen;
  [MarshalAs(UnmanagedType.ByValArray, SizeConst = CCMafiaMsgConstants.MAX_BUILDING_COUNT)] public MSG_RESP_BUILDINFO_TEMP[] Data;

  public MSG_RESP_BUILDINFO()
  {
    Data = new MSG_RESP_BUILDINFO_TEMP[CCMafiaMsgConstants.MAX_BUILDING_COUNT];
  }
}
