using System.Runtime.InteropServices;

/// <summary>
/// A barrack's soldiers: Type 0 is the whole list, Type 1 the soldiers a speed-up finished.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_RESP_SOLDIERINFO)]
public class MSG_RESP_SOLDIERINFO : BaseMsg
{
  public long UserId;
  public int BuildingIndexId;
  public int Type;
  public int DataLen;
  [MarshalAs(UnmanagedType.ByValArray, SizeConst = CCMafiaMsgConstants.MAX_COMPLETESOLDIERKIND)] public MSG_RESP_SOLDIERINFO_TEMP[] Data;

  public MSG_RESP_SOLDIERINFO()
  {
    Data = new MSG_RESP_SOLDIERINFO_TEMP[CCMafiaMsgConstants.MAX_COMPLETESOLDIERKIND];
  }
}
