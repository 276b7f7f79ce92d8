using System.Runtime.InteropServices;

/// <summary>
/// A page of a ranking and the number of ranked users.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_RESP_RANKINFO)]
public class MSG_RESP_RANKINFO : BaseMsg
{
  public int Type;
  public int PageId;
  public int UserCount;
  public int DataLen;
  [MarshalAs(UnmanagedType.ByValArray, SizeConst = CCMafiaMsgConstants.MAX_RANKING_COUNT)] public MSG_RANKUSERINFO[] Data;

  public MSG_RESP_RANKINFO()
  {
    Data = new MSG_RANKUSERINFO[CCMafiaMsgConstants.MAX_RANKING_COUNT];
    for(int i = 0; i < CCMafiaMsgConstants.MAX_RANKING_COUNT; ++i)
    {
      Data[i].Init();
    }
  }
}
