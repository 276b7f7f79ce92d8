using System.Runtime.InteropServices;

/// <summary>
/// Hires Num heroes the Type way. Answered by MSG_RESP_CREATEHERO.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_REQUEST_CREATEHERO)]
public class MSG_REQUEST_CREATEHERO : BaseRequestMsg
{
  public int Type;
  public byte Num;
}
