using System.Runtime.InteropServices;

/// <summary>
/// Saves the arena defence: the first DataLen heroes of Data.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_REQUEST_UPDATERACINGHERO)]
public class MSG_REQUEST_UPDATERACINGHERO : BaseRequestMsg
{
  public long UserId;
  public int DataLen;
  [MarshalAs(UnmanagedType.ByValArray, SizeConst = CCMafiaMsgConstants.MAX_RACINGHERONUM)] public MSG_RacingHeroInfo[] Data;

  public MSG_REQUEST_UPDATERACINGHERO()
  {
    Data = new MSG_RacingHeroInfo[CCMafiaMsgConstants.MAX_RACINGHERONUM];
  }
}
