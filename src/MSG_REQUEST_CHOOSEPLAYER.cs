using System.Runtime.InteropServices;

/// <summary>
/// Asks for another user's base to view.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_REQUEST_CHOOSEPLAYER)]
public class MSG_REQUEST_CHOOSEPLAYER : BaseRequestMsg
{
  public long UserId;
}
