using System.Runtime.InteropServices;

/// <summary>
/// A building started or upgrading: LevelId -1 while first built, NeedTime in seconds.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_RESP_CREATEBUILD)]
public class MSG_RESP_CREATEBUILD : BaseMsg
{
  public int IndexId;
  public int BuildingId;
  public int LevelId;
  public int NeedTime;
  public ushort PosX;
  public ushort PosY;
}
