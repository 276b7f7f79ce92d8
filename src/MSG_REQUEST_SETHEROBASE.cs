using System.Runtime.InteropServices;

/// <summary>
/// Places a hero in a hero base; HeroIndexId -1 empties it. Answered by MSG_RESP_SETHEROBASE.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_REQUEST_SETHEROBASE)]
public class MSG_REQUEST_SETHEROBASE : BaseRequestMsg
{
  public int BuildingIndexId;
  public int HeroIndexId;
}
