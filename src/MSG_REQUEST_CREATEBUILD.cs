using System.Runtime.InteropServices;

/// <summary>
/// Builds (IndexId -1) or upgrades (IndexId of the building); PosX/PosY is the centre tile.
/// Answered by MSG_RESP_CREATEBUILD.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_REQUEST_CREATEBUILD)]
public class MSG_REQUEST_CREATEBUILD : BaseRequestMsg
{
  public int IndexId;
  public int BuildingId;
  public ushort PosX;
  public ushort PosY;
  public int QueueCreditFlag;
}
