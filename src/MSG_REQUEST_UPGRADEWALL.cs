using System.Runtime.InteropServices;

/// <summary>
/// Upgrades the walls whose index ids are in the first DataLen slots. Answered by
/// MSG_RESP_UPGRADEWALL.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_REQUEST_UPGRADEWALL)]
public class MSG_REQUEST_UPGRADEWALL : BaseRequestMsg
{
  public int DataLen;
  [MarshalAs(UnmanagedType.ByValArray, SizeConst = CCMafiaMsgConstants.MAX_WALL_UPDATE_COUNT)] public ushort[] Data;

  public MSG_REQUEST_UPGRADEWALL()
  {
    Data = new ushort[CCMafiaMsgConstants.MAX_WALL_UPDATE_COUNT];
  }
}
