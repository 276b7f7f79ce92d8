using System.Runtime.InteropServices;

/// <summary>
/// Revives a dead hero. Answered by MSG_RESP_RELIVEHERO.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_REQUEST_RELIVEHERO)]
public class MSG_REQUEST_RELIVEHERO : BaseRequestMsg
{
  public int HeroIndexId;
}
