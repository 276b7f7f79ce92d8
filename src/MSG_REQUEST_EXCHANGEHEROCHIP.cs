using System.Runtime.InteropServices;

/// <summary>
/// Trades hero chips for a hero. Answered by MSG_RESP_EXCHANGEHEROCHIP.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_REQUEST_EXCHANGEHEROCHIP)]
public class MSG_REQUEST_EXCHANGEHEROCHIP : BaseRequestMsg
{
  public int HeroId;
}
