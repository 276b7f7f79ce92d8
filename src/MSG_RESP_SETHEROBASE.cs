using System.Runtime.InteropServices;

/// <summary>
/// The hero base's hero.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_RESP_SETHEROBASE)]
public class MSG_RESP_SETHEROBASE : BaseMsg
{
  public int BuildingIndexId;
  public int HeroIndexId;
}
