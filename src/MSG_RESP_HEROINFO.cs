using System.Runtime.InteropServices;

/// <summary>
/// A user's heroes; DeathEndTime is seconds from now.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_RESP_HEROINFO)]
public class MSG_RESP_HEROINFO : BaseMsg
{
  public long UserId;
  public int DataLen;
  [MarshalAs(UnmanagedType.ByValArray, SizeConst = 60)] public MSG_RESP_HEROINFO_TEMP[] Data;

  public MSG_RESP_HEROINFO()
  {
    Data = new MSG_RESP_HEROINFO_TEMP[60];
  }
}
