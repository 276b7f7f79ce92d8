using System.Runtime.InteropServices;

/// <summary>
/// The swapped tower's new type and level.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_RESP_CHANGEBUILDING)]
public class MSG_RESP_CHANGEBUILDING : BaseMsg
{
  public int InstanceIndexId;
  public int BuildingTypeId;
  public int LevelId;
}
