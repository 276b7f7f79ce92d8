/*
 * Three packed ints in declared order, HeroId, HeroIndexId and TalentId; there is nothing to
 * allocate.
 */
using System.Runtime.InteropServices;

/// <summary>
/// The hero received.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_RESP_EXCHANGEHEROCHIP)]
public class MSG_RESP_EXCHANGEHEROCHIP : BaseMsg
{
  public int HeroId;
  public int HeroIndexId;
  public int TalentId;
}
