using System.Runtime.InteropServices;

/// <summary>
/// A user's soldier levels and the running soldier upgrade (UpgradeSoldierId -1 for none, NeedTime
/// in seconds).
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_RESP_SOLDIERLEVEL)]
public class MSG_RESP_SOLDIERLEVEL : BaseMsg
{
  public long UserId;
  public int UpgradeSoldierId;
  public uint NeedTime;
  public int DataLen;
  [MarshalAs(UnmanagedType.ByValArray, SizeConst = CCMafiaMsgConstants.MAX_COMPLETESOLDIERKIND)] public MSG_RESP_SOLDIERLEVEL_TEMP[] Data;

  public MSG_RESP_SOLDIERLEVEL()
  {
    Data = new MSG_RESP_SOLDIERLEVEL_TEMP[CCMafiaMsgConstants.MAX_COMPLETESOLDIERKIND];
  }
}
